/*
 * MonoBehaviour for a fixed board cell such as a board tile, key hole, wall, ice floor or warp.
 * ChooseType_Gimmick fills its fields from a data record, picks a FixCore subclass by state
 * (FixCell when none matches), links it back to this object and initialises it. The public methods
 * then forward damage and turn events to that instance. Removal puts PieceManager's FixCell
 * component into the cell's GimmickManager.fixGimmicks slot before destroying this object, and
 * warp pairs use parallelPos to reach their partner.
 */
using System.Collections;
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    /// <summary>
    /// ギミック
    /// </summary>
    public class FixGimmick : MonoBehaviour
    {
        public GimmickManager.FixGimmickState state;
        public int Id;
        public int Type;
        /// <summary>
        /// Grid index of the paired warp cell. It stays -1 until Warp.BeginOfTurn finds a partner.
        /// </summary>
        public int parallelPos = -1;
        public SpriteRenderer render;
        [SerializeField]
        public Sprite[] mySprites;
        public int hp;  //HP
        public string[] audioName;
        // オブジェクトが持つクラスの情報
        public string systemName;   // システム名
        public string className;    //クラスの階層
        public int[] pa; // パーティクル
        public int[] tg; // ターゲットID
        public int acquisition; // 取得量
        public int limit; // ターンの制限 | タイプ
        // クラス
        public PieceManager.PieceClass pieceClass;
        /// <summary>
        /// Behaviour object chosen by ChooseType_Gimmick. Each forwarding method does nothing while
        /// it is null.
        /// </summary>
        public FixCore theOne;

        #region PublicMethod

        /// <summary>
        /// 座標
        /// </summary>
        public Vector3 Position
        {
            get => transform.localPosition;
            set => transform.localPosition = value;
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public void Damage(int matchX, int matchY, PieceManager.PieceType type)
        {
            // type is not passed on; only the match coordinates reach the core.
            if (theOne != null) theOne.Damage(matchX, matchY);
        }

        /// <summary>
        /// 直接攻撃
        /// </summary>
        public void PowerDamage()
        {
            if (theOne != null) theOne.PowerDamage();
        }

        /// <summary>
        /// ギミックアクション
        /// </summary>
        public void SkillAction()
        {
            if (theOne != null) theOne.SkillAction();
        }

        /// <summary>
        /// スキル攻撃
        /// </summary>
        public void SkillDamage()
        {
            if (theOne != null) theOne.SkillDamage();
        }

        /// <summary>
        /// スキル消し
        /// </summary>
        public void SkillDelete()
        {
            if (theOne != null) theOne.SkillDelete();
        }

        /// <summary>
        /// やくものダメージ
        /// </summary>
        public void GimmickDamage()
        {
            if (theOne != null) theOne.GimmickDamage();
        }

        /// <summary>
        /// Orderを上へ
        /// </summary>
        public void ChangeOrderInLayer()
        {
            // Order 30 draws this cell's sprite above cells at order 0 until ResetOrderInLayer is
            // called.
            render.sortingOrder = 30;
        }

        /// <summary>
        /// Orderをもとに戻す
        /// </summary>
        public void ResetOrderInLayer()
        {
            render.sortingOrder = 0;
        }

        /// <summary>
        /// ターン開始時のメソッド
        /// </summary>
        public void BeginOfTurn()
        {
            if (theOne != null) theOne.BeginOfTurn();
        }

        public void EndOfTurn()
        {
            if (theOne != null) theOne.EndOfTurn();
        }

        /// <summary>
        /// Fixのアニメーション
        /// </summary>
        public void ScaleAndDestroy()
        {
            // Shrinks to zero over 0.3 seconds, then Delete clears the grid slot and destroys the
            // object.
            transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutCubic).OnComplete(Delete);
        }

        /// <summary>
        ///  Goalの判定
        /// </summary>
        public void CheckTargetAndDie()
        {
            // In piece-clearing mode, each target whose targetID equals this Id loses one count,
            // and several matching targets each decrease.
            if (Manager.GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                var i = 0;
                while (i < Manager.GameManager.action.TargetScores.Length)
                {
                    if (Id == Manager.GameManager.action.TargetScores[i].targetID)
                        Manager.GameManager.action.TargetScores[i].SubstructVal(1);
                    ++i;
                }
            }
            GameManager.action.PuzzleScore= 300;
            // The shrink animation, and so the removal, starts after the target and score updates.
            ScaleAndDestroy();
        }

        /// <summary>
        /// Fixの削除
        /// </summary>
        public void Delete()
        {
            // Cells with state none are left in place and are not destroyed.
            if (state == GimmickManager.FixGimmickState.none) return;
            int x, y;
            var p = Position;
            // The local position is read as grid coordinates and flattened as x * Width + y. For
            // example, (2, 3) on a 9-wide grid gives index 21.
            x = (int) p.x;
            y = (int) Position.y;
            // A position off the board is destroyed without touching the grid array.
            if (!PieceManager.checkArea(x, y))
            {
                Destroy(gameObject);
                return;
            }
            // The slot gets PieceManager's FixCell component instead of null, so later lookups
            // still find a cell there.
            GimmickManager.fixGimmicks[x * Grid.Width + y] = PieceManager.action.FixCell
                .GetComponent<FixGimmick>();
            //マスの削除
            Destroy(gameObject);
        }
        #endregion

        #region PrivateMethod

        /// <summary>
        /// クラスを見てどれを動かすか判定する
        /// </summary>
        public void ChooseType_Gimmick(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // SetData runs first because the switch below reads the state it sets.
            SetData(data);
            switch (state)
            {
                case GimmickManager.FixGimmickState.board:
                    theOne = new Board();
                    break;
                case GimmickManager.FixGimmickState.pieceBoard:
                    theOne = new Board();
                    break;
                case GimmickManager.FixGimmickState.capsuleHole:
                    theOne = new KeyHole();
                    break;
                case GimmickManager.FixGimmickState.wall:
                    theOne = new Wall();
                    break;
                case GimmickManager.FixGimmickState.iceFloor:
                    theOne = new IceFloor();
                    break;
                case GimmickManager.FixGimmickState.warp:
                    theOne = new Warp();
                    break;
                default:
                    break;
            }

            // Unmatched states, including none from SetData, fall back to a plain FixCell.
            if (theOne == null)theOne = new FixCell();
            // Instance and Container are assigned before Init, because Init reads Container and
            // subclasses read Position.
            theOne.Instance = gameObject;
            theOne.Container = this;
            theOne.Init(pos, data);
        }

        /// <summary>
        /// csvから取れるデータから座標とかクラスの階層を決める
        /// </summary>
        void SetData(PieceDataManager.PieceDataStruct data)
        {
            // 文字列がない場合が有るので、とりあえずイレギュラースキップにしておく。
            if (data.SystemName == null)
            {
                // A missing system name marks the cell as none, which Delete later ignores. The
                // rest of the record is left unread.
                state = GimmickManager.FixGimmickState.none;
                return;
            }

            systemName = data.SystemName;
            className = data.Path;
            audioName = data.Clip;
            // When Images is null, mySprites keeps its inspector value and the loop below indexes
            // data.Images over that length.
            if(data.Images!=null)
                mySprites = new Sprite[data.Images.Length];
            render.enabled = true;
            render.sprite = PieceFactroy.GetSprite(systemName);
            for (var i = 0; i < mySprites.Length; i++)
            {
                // Index 0 is always loaded. From index 1 on, a "-" entry ends the list and leaves
                // the later slots null.
                if (i > 0)
                if (data.Images[i] == "-")
                    break;
                mySprites[i] = PieceFactroy.GetSprite(data.Images[i]);
            }
            //パーティクルの変数保存
            pa = data.Particle;
            // Preloads each particle id through PieceManager so it can be spawned later.
            for (var i = 0; i < pa.Length; ++i) PieceManager.action.LoadParticle(pa[i]);
            //ターゲットの保存
            tg = data.Target;
            // The numeric record fields are cast to the class and state enums. state overwrites
            // the value the switch in ChooseType_Gimmick will read.
            pieceClass = (PieceManager.PieceClass) data.Class;
            state = (GimmickManager.FixGimmickState) data.State;
            Type = data.Type;
            hp = data.Hp;
            Id = data.Id;
            limit = data.Limit;
            acquisition = data.Acquition;
        }
        
        
        
        public void UnlimitedWarp()
        {
            StartCoroutine(UnlimitedWarpCor());
        }

        IEnumerator UnlimitedWarpCor()
        {
            var pos = Position;
            // Flattened index of this cell, using the same x * Width + y layout as Delete.
            var thisPos = (int) pos.x * Grid.Width + (int)Position.y;
            var sss = true;
            // Keeps polling every 0.15 seconds for as long as the coroutine runs. Whenever this
            // cell holds no piece, the piece on the partner cell at parallelPos gets
            // CheckFixGimmick.
            while (sss)
            {
                Debug.Log("warping :");
                yield return new WaitForSeconds(0.15f);
                var OnPiece = PieceManager.PieceMap[thisPos];
                if (OnPiece == null)
                {
                    Debug.Log("warping 2:" + parallelPos);
                    var piece = PieceManager.PieceMap[parallelPos];
                    if (piece)
                    {
                        Debug.Log("warping :"+Position);
                        piece.CheckFixGimmick();
                    }
                }
            }
        }

        #endregion
    }
}
