/*
 * Builds the stage at scene start. It pools a fixed stock of piece objects, then walks the saved
 * stage map cell by cell to place pieces, moving gimmicks and fixed gimmicks. A coroutine then
 * waits until the support checks finish before raising mapCreate. Awake publishes the instance
 * through the static create field, and the static GridObjDamage applies damage to the pieces
 * around a cell.
 */
using System.Collections;
using GameScene.Object;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace GameScene.Manager
{
    public class GridManager : Grid
    {
        public static GridManager create;
        public Transform GetPieceParent
        {
            get
            {
                return PieceParent;
            }
        }

        [SerializeField] Transform PieceParent;
        [SerializeField] Transform fixGimmickParent;
        /// <summary>
        /// Set true only at the end of the Test coroutine, after the rule-piece and swap checks
        /// have run.
        /// </summary>
        public static bool mapCreate = false;

        private void Awake()
        {
            create = this;
        }

        private GameObject piecePrefab;

        /// <summary>
        /// Reloads the prefab from Resources whenever the cached reference is missing, logging an
        /// error each time.
        /// </summary>
        public GameObject PiecePrefab
        {
            get
            {
                if (!piecePrefab)
                {
                    Debug.LogError("piece prefab not found, reloading");
                    piecePrefab = Resources.Load("Prefabs/newPuzzle/Piece", typeof(GameObject)) as GameObject;
                }
                return piecePrefab;
            }
            set { piecePrefab = value; }
        }

        /// <summary>
        /// グリッドをインスタンスしていく
        /// </summary>
        public void gridCreate()
        {
            //配列初期化
            GimmickManager.GimmickArrayInit();
            var mapArray = StageManager.PieceMap;

            //フェード後で文字が出てきづらくなったため計測
            Stopwatch sw = Stopwatch.StartNew();
            //ステージは保存されている。ピースマップとギミックマップからピースを配置するだけ
            //piece prefab

            piecePrefab = Resources.Load("Prefabs/newPuzzle/Piece", typeof(GameObject)) as GameObject;
            // A throwaway instance is created only to call ResetPieceNum, then destroyed.
            var instnacePiece = Instantiate(piecePrefab);
            var re = instnacePiece.GetComponent<Piece>();
            re.ResetPieceNum();
            re.DestroyGameObject();

            // Pre-spawns a pool of 140 pieces parked at x = -12, outside the grid, and registers
            // each one in both PieceBox and AllPiece.
            for (var bag = 0; bag < 140; bag++)
            {
                Piece PieceData = null;
                var obj = Instantiate(piecePrefab);
                obj.transform.localPosition = new Vector2(-12, 0);
                PieceData = obj.GetComponent<Piece>();
                obj.transform.SetParent(PieceParent, false);
                PieceManager.action.PieceBox.Add(PieceData);
                PieceManager.action.AllPiece.Add(PieceData);
            }

            var num = 0;

            #region Grid生成

            // The outer index (named y) is the first array index, and num advances by one per
            // cell. mapArray must therefore be stored in the same order in which this loop visits
            // cells.
            for (var y = 0; y < width; y++)
            {
                for (var x = 0; x < height; x++)
                {
                    var cell = PieceManager.PieceMap[y * width + x];
                    // Overwritten on every inner pass, so after the loop each maxY[y] equals
                    // height - 1.
                    maxY[y] = x;    //横一列の最高点
                    if (!cell)
                    {
                        // A regular piece takes priority, and a moving gimmick is placed only when
                        // the piece id is negative. A fixed gimmick is placed on every cell
                        // regardless.
                        if (mapArray[num].Piece >= 0)
                        {
                            PieceManager.action.PieceInstantiate(y, x, PieceParent, mapArray[num].Piece);
                        }
                        else if (mapArray[num].MoveGimmick >= 0 && mapArray[num].MoveGimmick != 72)
                        {
                            PieceManager.action.PieceInstantiate(y, x, PieceParent, mapArray[num].MoveGimmick);
                        }
                    }

                    GimmickManager.InstanceFixGimmick(y, x, mapArray[num].FixGimmick, fixGimmickParent);
                    num++;
                }
            }

            #endregion

            sw.Stop();
            Debug.LogError(sw.ElapsedMilliseconds);

            StartCoroutine(Test());
        }

        IEnumerator Test()
        {
            // Polls once per frame until CheckRulePiece reports false.
            while (SupportManager.support.CheckRulePiece())
            {
                //ステージの中にルールピースがあるか
                yield return null;
            }
            SupportManager.support.CheckSwapableImmidiately();

            mapCreate = true;

            yield return null;

        }

        /// <summary>
        /// ピースのダメージ処理
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void GridObjDamage(int x, int y)
        {
            // Bounds are only logged here; each neighbour below is bounds-checked separately. For
            // example, (0, 0) damages only (1, 0) and (0, 1), and each is passed the centre cell
            // (0, 0).
            if (x >= width || y >= Height)
            {
                Debug.LogError("GridObjDamage Over Array");
            }
            //０以上　行列の外に出ていたらいけない
            if (x - 1 >= 0 && PieceManager.PieceMap[(x - 1) * width + y] != null)
            {
                PieceManager.PieceMap[(x - 1) * width + y].Damage(x, y);
            }
            if ((x + 1) < width && PieceManager.PieceMap[(x + 1) * width + y] != null)
            {
                PieceManager.PieceMap[(x + 1) * width + y].Damage(x, y);
            }
            if (y - 1 >= 0 && PieceManager.PieceMap[x * width + (y - 1)] != null)
            {
                PieceManager.PieceMap[x * width + (y - 1)].Damage(x, y);
            }
            if ((y + 1) < height && PieceManager.PieceMap[x * width + (y + 1)] != null)
            {
                PieceManager.PieceMap[x * width + (y + 1)].Damage(x, y);
            }
        }
    }
}
