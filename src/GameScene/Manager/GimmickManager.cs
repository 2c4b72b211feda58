/*
 * Keeps one fixed gimmick component per grid cell in a static array. It fills that array while the
 * stage is built, replaces single cells during play, and passes turn-start and turn-end calls to
 * every cell. GimmickArrayInit must run before any placement. InstanceFixGimmick must run before
 * RegenerationFixGimmick, because it stores the parent transform that replacements are attached
 * to. Cells are addressed as x * width + y throughout.
 */
using GameScene.Object;
using UnityEngine;

namespace GameScene.Manager
{
    public class GimmickManager : Grid
    {
        public enum FixGimmickState
        {
            none = -1,
            capsuleHole = 15,
            pieceBoard = 25,
            board = 42,
            iceFloor = 150,
            warp = 239,
            wall = 17
        }

        /// <summary>
        /// Sized width * height by GimmickArrayInit; an entry can be null if the spawned object had
        /// no FixGimmick component.
        /// </summary>
        public static FixGimmick[] fixGimmicks;

        public static void GimmickArrayInit()
        {
            fixGimmicks = new FixGimmick[width * height];
        }

        /// <summary>
        /// The position is truncated to ints, and a cell outside the area is ignored. The old
        /// gimmick's object is destroyed before the new one is spawned, and a failed prefab load
        /// falls back to the shared FixCell object.
        /// </summary>
        public static void RegenerationFixGimmick(Vector2 pos, bool glass = false, int id = 109)
        {
            int x = (int)pos.x;
            int y = (int)pos.y;
            if (!PieceManager.checkArea(x, y)) return;

            var ao = PieceManager.action.FixCell;
            Destroy(fixGimmicks[x * width + y].gameObject);
            var fixGimmick = PieceDataManager.GetPieceData(id);
            if (glass)
            {
                ao = Instantiate(Resources.Load("Prefabs/Gimmicks/glass_plate")) as GameObject;
            }
            else
            {
                ao = Instantiate(Resources.Load("Prefabs/newPuzzle/Gimmicks/fixPrefab")) as GameObject;
            }
            if (!ao)
            {
                ao = PieceManager.action.FixCell;
            }
            // Uses the parent saved by the last InstanceFixGimmick call, which is null until that
            // method has run.
            ao.transform.SetParent(moveGimmickParent.transform, false);
            ao.transform.localPosition = new Vector3(x, y);
            var piecedata = ao.GetComponent<FixGimmick>();
            piecedata.ChooseType_Gimmick(new Vector2(ao.transform.localPosition.x, ao.transform.localPosition.y), fixGimmick);
            fixGimmicks[x * width + y] = piecedata;
            //生成できるならリフレッシュしない
            PieceManager.action.DropPiece(0.38f);
        }

        private static Transform moveGimmickParent;

        /// <summary>
        /// An id of -2 skips both the data lookup and the prefab load, so the cell gets the shared
        /// FixCell object and default piece data. The parent is also recorded for later
        /// replacements.
        /// </summary>
        public static void InstanceFixGimmick(int x, int y, int id, Transform parent)
        {
            moveGimmickParent = parent;
            string path = string.Empty;
            var fixGimmick = new PieceDataManager.PieceDataStruct();
            if (id != -2)
            {
                fixGimmick = PieceDataManager.GetPieceData(id);
                path = fixGimmick.Path;
            }

            var ao = PieceManager.action.FixCell;
            if (id != -2)
            {
                ao = Instantiate(Resources.Load("Prefabs/newPuzzle/Gimmicks/fixPrefab")) as GameObject;
            }

            if (!ao)
            {
                ao = PieceManager.action.FixCell;
            }
            ao.transform.SetParent(parent.transform, false);
            ao.transform.localPosition = new Vector3(x, y);
            var piecedata = ao.GetComponent<FixGimmick>();
            // When the component is missing, the array receives null for this cell.
            if (piecedata)
                piecedata.ChooseType_Gimmick(new Vector2(ao.transform.localPosition.x, ao.transform.localPosition.y),
                    fixGimmick);
            fixGimmicks[x * width + y] = piecedata;
        }

        /// <summary>
        /// Visits every cell; every entry must hold a gimmick, or the loop throws on it.
        /// </summary>
        public static void callBeginOfTurn()
        {
            for (var a = 0; a < height; a++)
            {
                for (var b = 0; b < width; b++)
                {
                    fixGimmicks[b * width + a].BeginOfTurn();
                }
            }
        }

        /// <summary>
        /// ターンの終わり、固定ギミック毎に行いたい処理を呼ぶ
        /// </summary>
        public static void callFixGimmickEndOfTurn()
        {
            for (var a = 0; a < height; a++)
            {
                for (var b = 0; b < width; b++)
                {
                    fixGimmicks[b * width + a].EndOfTurn();
                }
            }
         }
   }
}
