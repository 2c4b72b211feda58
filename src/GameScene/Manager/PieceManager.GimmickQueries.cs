/*
 * Queries and edits the shared static PieceMap, a flat array in which the cell at column x and row
 * y sits at index x * width + y, on behalf of gimmick logic. checkArea guards most lookups, the
 * is... predicates classify one cell, and strikeBlock pairs deletePiece with strikeGimmick, so the
 * bomb shapes and line sweeps only choose which cells to hand to it. Counting, flood-fill
 * labelling into the static array, first/last scans, neighbour lookups and random picks only read
 * the map. RegenGim, ChangeStateAndCheck and the random change helpers rewrite pieces in place or
 * ask action to create new ones. The instance helpers take a Container piece and read its tg and
 * pa members at indices carried in param.
 */
using UnityEngine;
using GameScene.Object;

namespace GameScene.Manager
{
    public partial class PieceManager : GameScene.Object.Grid
    {
        /// <summary>
		/// Container.theOne.tPieceのgimmickDamageの処理を行う
		/// </summary>
        /*--------------------------------------------------------------------------*/
        private void TargetPieceDamage(GameScene.Object.Piece Container)
        {
            // The implicit bool test skips the call when Container has no target piece; Container
            // itself is passed on as the damage source.
            if (Container.theOne.tPiece)
            {
                Container.theOne.tPiece.GimmickDamage(Container);
            }
        }

        /// <summary>
		/// 現在のターゲットの値が何かを調べる
		/// </summary>
        /*--------------------------------------------------------------------------*/
        private int CheckGimmickValue(GameScene.Object.Piece Container, PieceFuctionValue func, GameScene.Object.Piece gim)
        {
            // param[0] selects the piece to read: 1 means the gim argument, any other value means
            // Container's target piece. param[1] picks what TakeValue reads, and param[2] indexes
            // Container.tg for the value to compare against. For example, with param = {1, 3, 0}
            // and TakeValue(gim, 3) equal to tg[0], the result is nextFunct2.
            bool b = false;
            int value = 0;
            GameScene.Object.Piece g = null;
            if ((int)func.param[0] == 1) g = gim;
            else g = Container.theOne.tPiece;

            // When the chosen piece is missing, b stays false, so the result falls through to
            // nextFunct just as it does for a mismatch.
            if (g)
            {
                value = TakeValue(g, (int)func.param[1]);
                if (value == Container.tg[(int)func.param[2]])
                {
                    b = true;
                }
            }
            if (b) return func.nextFunct2;
            return func.nextFunct;
        }

        /// <summary>
		/// ターゲットから近いブロックを検索して入れ替える
		/// </summary>
        /*--------------------------------------------------------------------------*/
        private void ChangeNearPiece(GameScene.Object.Piece Container, System.Object[] param)
        {
            // Delegates to the position-based overload, centred on Container's LastPos. param[0]
            // and param[2] are indices into Container's tg and pa, while param[1] is passed
            // through as a plain int.
            ChangeNearPiece(Container.LastPos, Container.tg[(int)param[0]], (int)param[1], Container.pa[(int)param[2]]);
        }

        /// <summary>
		/// 総当たりで必ずターゲットから近いブロックを検索して入れ替える
		/// </summary>
        /*--------------------------------------------------------------------------*/
        private void ChangeNearPieceTotal(GameScene.Object.Piece Container, System.Object[] param)
        {
            // Same argument mapping as ChangeNearPiece; only the position-based overload that is
            // called differs.
            ChangeNearPieceTotal(Container.LastPos, Container.tg[(int)param[0]], (int)param[1], Container.pa[(int)param[2]]);
        }

        /// <summary>
		/// 引数のピースが範囲内なのかを調べる
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static bool checkArea(int x, int y)
        {
            // Valid columns are 0 to width - 1 and valid rows 0 to height - 1. Every index
            // computed after a passing check here therefore falls within the grid's flat range.
            if (x >= width || x < 0) return false;
            if (y >= height || y < 0) return false;
            return true;
        }

        public static bool checkArea(Vector3 vec)
        {
            // The int cast truncates toward zero, so (2.7, -0.5) becomes (2, 0) and passes, even
            // though its y component was negative.
            int x = (int)vec.x;
            int y = (int)vec.y;
            if (x >= width || x < 0) return false;
            if (y >= height || y < 0) return false;
            return true;
        }

        /// <summary>
		/// 引数のピースの場所にPieceが存在するかを吐き出す
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static bool isPiece(int x, int y)
        {
            // The && chain short-circuits, so the array is only indexed after checkArea passes.
            // Only an in-bounds cell holding a UsualPiece yields true; gimmicks, other classes and
            // empty cells give false.
            if (checkArea(x, y) && PieceMap[x * width + y] != null && PieceMap[x * width + y].pieceClass == PieceClass.UsualPiece)
            {
                return true;
            }
            return false;
        }

        public static bool isPiece(Vector3 vec)
        {
            int x = (int)vec.x;
            int y = (int)vec.y;
            if (checkArea(x, y) && PieceMap[x * width + y] != null && PieceMap[x * width + y].pieceClass == PieceClass.UsualPiece)
            {
                return true;
            }
            return false;
        }

        /// <summary>
		/// 指定位置にギミックがあるかを調べる
		/// </summary>
		/// <param name="x">x indexs</param>
		/// <param name="y">y indexs</param>
		/// <returns>ある場合はtrueない場合はfalseを返す</returns>
        /*--------------------------------------------------------------------------*/
        public static bool isGimmick(int x, int y)
        {
            // True only for an in-bounds cell whose occupant has pieceClass Gimmick. Out-of-bounds
            // and empty cells give false.
            if (checkArea(x, y) && pieceMap[x * width + y] != null && PieceMap[x * width + y].pieceClass == PieceClass.Gimmick)
            {
                return true;
            }
            return false;
        }

        /// <summary>
		/// 指定位置にギミックがあるかを調べる
		/// </summary>
		/// <param name="vec">対象の位置</param>
		/// <returns>ある場合はtrueない場合はfalseを返す</returns>
        /*--------------------------------------------------------------------------*/
        public static bool isGimmick(Vector3 vec, bool kuhaku = false)
        {
            int x = (int)vec.x;
            int y = (int)vec.y;
            if (checkArea(x, y))
            {
                // With kuhaku set, an empty in-bounds cell also yields true. Without it, an empty
                // cell fails the next test and ends as false. Out-of-bounds positions are false
                // either way.
                if (PieceMap[x * width + y] == null) if (kuhaku) return true;
                if (pieceMap[x * width + y] != null && PieceMap[x * width + y].pieceClass == PieceClass.Gimmick)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
		/// 指定位置に落下しないピースがあるかを調べる
		/// </summary>
		/// <param name="vec">対象の位置</param>
		/// <returns>ある場合はtrueない場合はfalseを返す</returns>
        /*--------------------------------------------------------------------------*/
        public static bool isGimmickDrop(Vector3 vec, bool kuhaku = false)
        {
            int x = (int)vec.x;
            int y = (int)vec.y;
            if (checkArea(x, y))
            {
                if (PieceMap[x * width + y] == null) if (kuhaku) return true;
                // The test here is the occupant's drop flag rather than its class, so a piece of
                // any class with drop == false counts.
                if (pieceMap[x * width + y] != null && PieceMap[x * width + y].drop == false)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 指定のポジションのゲームスクリプトを破壊する
        /// </summary>
        /*--------------------------------------------------------------------------*/
        public static void deletePiece(Vector3 pos)
        {
            // Only usual pieces are removed here. The piece first takes GimmickDamage with itself
            // as the source, then Destory(false, true) removes it. A gimmick at pos is left for
            // strikeGimmick to handle.
            if (isPiece(pos))
            {
                GameScene.Object.Piece Container = PieceMap[(int)pos.x * width + (int)pos.y];
                Container.GimmickDamage(Container);
                Container.Destory(false, true);
            }
        }
        public static void deletePiece(int posX, int posY)
        {
            if (isPiece(posX, posY))
            {
                GameScene.Object.Piece Container = PieceMap[(int)posX * width + (int)posY];
                // Unlike the Vector3 overload, this one destroys the piece without calling
                // GimmickDamage first.
                Container.Destory(false, true);
            }
        }

        /// <summary>
		/// ピースを中心にピースの場所からGimmickDamageを発動する
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void strikeGimmick(Vector3 pos, GameScene.Object.Piece piece = null)
        {
            // This checkArea repeats the one inside isGimmick. Only a gimmick cell is damaged,
            // with piece as the source, and piece may be the null default.
            if (checkArea(pos))
            {
                if (isGimmick(pos))
                {
                    pieceMap[(int)pos.x * width + (int)pos.y].GimmickDamage(piece);
                }
            }
        }

        /// <summary>
		/// 同上
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void strikeGimmick(int x, int y, GameScene.Object.Piece piece = null)
        {
            if (checkArea(x, y))
            {
                if (isGimmick(x, y))
                {
                    pieceMap[x * width + y].GimmickDamage(piece);
                }
            }
        }

        /// <summary>
		/// 対象の位置を破壊する。ギミックだった場合GimmickDamageも同時に動きます。
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void strikeBlock(Vector3 pos, GameScene.Object.Piece piece = null)
        {
            // deletePiece acts only on usual pieces and strikeGimmick only on gimmick cells. Empty
            // and off-grid cells are ignored by both, so this is the single entry point the area
            // and line sweeps use per cell.
            deletePiece(pos);
            strikeGimmick(pos, piece);
        }

        /// <summary>
		/// 同上
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void strikeBlock(int x, int y, GameScene.Object.Piece piece = null)
        {
            // Same order as the Vector3 overload, but the int deletePiece called here skips the
            // GimmickDamage step.
            deletePiece(x, y);
            strikeGimmick(x, y, piece);
        }

        /// <summary>
		/// 範囲8マス分の空間を破壊していく。
		/// </summary>
		/// <param name="pos">対象の中心位置</param>
		/// <param name="state">depend</param>
		/// <param name="piece">破壊者</param>
        /*--------------------------------------------------------------------------*/
        public static void bombAround8(Vector3 pos, PieceState state, GameScene.Object.Piece piece = null)
        {
            int y = (int)pos.y;
            int x = (int)pos.x;
            // j and k each run from -1 to 1, covering the 3x3 block around pos. Skipping (0,0)
            // leaves the 8 neighbours, and strikeBlock's bounds checks drop any that fall off the
            // grid; a corner cell such as (0,0) ends with 3 real targets.
            for (int j = -1; j < 2; j++)
            {
                for (int k = -1; k < 2; k++)
                {
                    if (j == 0 && k == 0) continue;
                    strikeBlock(x + j, y + k, piece);
                }
            }
        }

        /// <summary>
		/// 範囲4マス分の空間を破壊していく。
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void bombAround4(Vector3 pos, PieceState state, GameScene.Object.Piece piece = null)
        {
            int y = (int)pos.y;
            int x = (int)pos.x;
            for (int j = -1; j < 2; j++)
            {
                for (int k = -1; k < 2; k++)
                {
                    // j * k is ±1 exactly on the four diagonals, so those are skipped. What
                    // remains is the four orthogonal neighbours plus the centre itself, which,
                    // unlike in bombAround8, is struck too.
                    if (j * k >= 1 || j * k <= -1) continue;
                    strikeBlock(x + j, y + k, piece);
                }
            }
        }
        /// <summary>
		/// 範囲Xマス内のマスを破壊していく。
		/// </summary>
		/// <param name="axisPos">対象の中心位置</param>
        /*--------------------------------------------------------------------------*/
        public static void bombRhombus(Vector3 axisPos, GameScene.Object.Piece piece)
        {
            int x = (int)axisPos.x;
            int y = (int)axisPos.y;
            for (int j = -2; j < 3; j++)
            {
                for (int k = -2; k < 3; k++)
                {
                    // Over the 5x5 block, skipping |j * k| >= 2 removes cells such as (1,2), (2,1)
                    // and (2,2). What is left is the diamond of cells within Manhattan distance 2:
                    // four orthogonal cells at distance 1, four at distance 2 and the four (±1,±1)
                    // diagonals, giving 12 cells once the centre is skipped.
                    if (j * k >= 2 || j * k <= -2) continue;
                    if (j == 0 && k == 0) continue;
                    strikeBlock(x + j, y + k, piece);
                }
            }
        }

        /// <summary>
		/// 直線上の位置を破壊していく。（再帰)
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static bool strikeBlockLine(int x, int y, int movX, int movY, GameScene.Object.Piece piece)
        {
            // A zero step would revisit the same cell on every call, so that case returns false at
            // once.
            if (movX == 0 && movY == 0) return false;
            // Each in-bounds call strikes its cell and recurses one step further until the next
            // cell leaves the grid. For example, from (3,0) with step (0,1) on a 9-row grid it
            // strikes rows 0 through 8. The result is true when the starting cell was in bounds;
            // the recursive results are ignored.
            if (checkArea(x, y))
            {
                strikeBlock(x, y, piece);
                strikeBlockLine(x + movX, y + movY, movX, movY, piece);
                return true;
            }
            return false;
        }

        /// <summary>
		/// 直線上のピースを破壊していく。（再帰）ゴール地点まで破壊。
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static bool strikeBlockLine(int x, int y, int movX, int movY, int goalX, int goalY, GameScene.Object.Piece piece)
        {
            // This overload only calls deletePiece, so gimmicks on the path are not damaged. The
            // goal cell is deleted before the stop check, making the range inclusive. The
            // recursion also ends at the first off-grid cell. It returns false when the start is
            // off-grid or is itself the goal.
            if (checkArea(x, y))
            {
                deletePiece(x, y);
                if (x == goalX && y == goalY) return false;
                strikeBlockLine(x + movX, y + movY, movX, movY, goalX, goalY, piece);
                return true;
            }
            return false;
        }

        /// <summary>
		/// 任意のステートのギミックの数を数え上げる
		/// </summary>
		/// <param name="state">depend</param>
        /*--------------------------------------------------------------------------*/
        public static int countSameGimmicks(PieceState state)
        {
            // Counts occupants whose state equals state, whatever their pieceClass. An empty grid,
            // or one with no match, gives 0.
            int count = 0;
            for (int y = 0; y < Grid.height; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {
                    // Empty cells are skipped before the state is read.
                    if (pieceMap[x * width + y] != null && pieceMap[x * width + y].state == state)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public static int Check_Oil_num(PieceState state)
        {
            // Counts connected regions of matching cells joined through up, down, left and right
            // neighbours. The static array is indexed [row, column], the transpose of the map's
            // layout, and -1 there means unlabelled. Each unlabelled match met in the scan starts
            // a new region number that check_oil floods, so the return value is the region count;
            // two separate pairs of matching cells give 2.
            int color_num = 0;
            for (int i = 0; i < Grid.height; ++i)
            {
                for (int j = 0; j < Grid.width; ++j)
                {
                    // The reset is needed because labels left by an earlier call would otherwise
                    // be read as already visited, and those cells would never be counted.
                    array[i, j] = -1;
                }
            }
            for (int i = 0; i < Grid.height; ++i)
            {
                for (int j = 0; j < Grid.width; ++j)
                {
                    if (pieceMap[j * width + i] != null && pieceMap[j * width + i].state == state && array[i, j] == -1)
                    {
                        // The start cell is labelled before the flood so that check_oil never
                        // re-enters it.
                        array[i, j] = color_num;
                        check_oil(state, i, j, color_num);
                        color_num++;
                    }
                }
            }
            return color_num;
        }

        /// <summary>
        /// Recursive depth-first fill: i is the row and j the column, so the map cell is j * width
        /// + i while array uses [i, j]. Labelling a cell before recursing into it is what stops
        /// revisits. The recursion depth grows with the region's size, up to one frame per grid
        /// cell.
        /// </summary>
        public static void check_oil(PieceState state, int i, int j, int number)
        {
            // Every matching unlabeled neighbour is followed in turn, so the whole connected
            // region receives the same number.
            if (i < Grid.height - 1 && pieceMap[j * width + (i + 1)] != null && pieceMap[j * width + (i + 1)].state == state && array[i + 1, j] == -1)
            {
                array[i + 1, j] = number;
                check_oil(state, i + 1, j, number);
            }
            if (i > 0 && pieceMap[j * width + (i - 1)] != null && pieceMap[j * width + (i - 1)].state == state && array[i - 1, j] == -1)
            {
                array[i - 1, j] = number;
                check_oil(state, i - 1, j, number);
            }
            if (j < Grid.width - 1 && pieceMap[(j + 1) * width + i] != null && pieceMap[(j + 1) * width + i].state == state && array[i, j + 1] == -1)
            {
                array[i, j + 1] = number;
                check_oil(state, i, j + 1, number);
            }
            if (j > 0 && pieceMap[(j - 1) * width + i] != null && pieceMap[(j - 1) * width + i].state == state && array[i, j - 1] == -1)
            {
                array[i, j - 1] = number;
                check_oil(state, i, j - 1, number);
            }
        }

        /// <summary>
		/// (侵食用の仮関数　現在は使っていない)
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static Vector2 CheckGimmicks(PieceState state)
        {
            // Only rows 0 to 6 are scanned, whatever Grid.height is. Each matching cell sorts its
            // four neighbours: empty ones go into elist, and clist takes Ready normal pieces or
            // eviPiece or dyna pieces in any situation. A neighbour touched by several matching
            // cells is added once per touch, which weights the random pick toward it.
            Vector2 ckPos = new Vector2();
            System.Collections.Generic.List<int> clist = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<int> elist = new System.Collections.Generic.List<int>();
            for (int y = 0; y < 7; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {
                    GameScene.Object.Piece p = pieceMap[x * width + y];
                    if (!p) continue;

                    if (p.state == state)
                    {
                        // Despite the names, plx and pmx are the flat indices one row up and down
                        // (y ± 1), while pmy and ply are one column right and left (x ± 1).
                        int plx = x * width + (y + 1);
                        int pmx = x * width + (y - 1);
                        int pmy = (x + 1) * width + y;
                        int ply = (x - 1) * width + y;
                        PieceState Nomal = PieceState.normal;
                        PieceState evip = PieceState.eviPiece;
                        PieceState dyna = PieceState.dyna;
                        // The bounds test is repeated in the else branch because when it fails,
                        // neither list may receive the neighbour; the neighbour's index is only
                        // read once that test passes.
                        if (y < Grid.height - 1 && PieceMap[plx] == null) elist.Add(plx);
                        else if (y < Grid.height - 1 && PieceMap[plx] != null)
                        {
                            if ((PieceMap[plx].situation == PieceSituation.Ready && PieceMap[plx].State == Nomal) ||
                                PieceMap[plx].State == evip || PieceMap[plx].State == dyna) clist.Add(plx);
                        }

                        if (y > 0 && PieceMap[pmx] == null) elist.Add(pmx);
                        else if (y > 0 && PieceMap[pmx] != null)
                        {
                            if ((PieceMap[pmx].situation == PieceSituation.Ready && PieceMap[pmx].State == Nomal) ||
                                PieceMap[pmx].State == evip || PieceMap[pmx].State == dyna) clist.Add(pmx);
                        }

                        if (x < Grid.width - 1 && PieceMap[pmy] == null) elist.Add(pmy);
                        else if (x < Grid.width - 1 && PieceMap[pmy] != null)
                        {
                            if ((PieceMap[pmy].situation == PieceSituation.Ready && PieceMap[pmy].State == Nomal) ||
                                PieceMap[pmy].State == evip || PieceMap[pmy].State == dyna) clist.Add(pmy);
                        }
                        if (x > 0 && PieceMap[ply] == null) elist.Add(ply);
                        else if (x > 0 && PieceMap[ply] != null)
                        {
                            if ((PieceMap[ply].situation == PieceSituation.Ready && PieceMap[ply].State == Nomal) ||
                                PieceMap[ply].State == evip || PieceMap[ply].State == dyna)
                                clist.Add(ply);
                        }
                    }
                }
            }
            if (clist.Count > 0 || elist.Count > 0)
            {
                int numlist = 0;
                int ranplace = 0;
                // Empty cells take priority: a random entry of elist is picked if any exist,
                // otherwise one from clist.
                if (elist.Count > 0)
                {
                    numlist = UnityEngine.Random.Range(0, elist.Count);
                    ranplace = elist[numlist];
                }
                else
                {
                    numlist = UnityEngine.Random.Range(0, clist.Count);
                    ranplace = clist[numlist];
                }
                // The flat index is split back into column and row. With width 9, index 31 gives y
                // = 31 % 9 = 4 and x = (31 - 4) / 9 = 3.
                ckPos.y = ranplace % width;
                ckPos.x = (ranplace - ckPos.y) / width;
            }
            else
            {
                // (-1, -1) signals that no neighbour qualified.
                ckPos.x = -1; ckPos.y = -1;
            }
            return ckPos;
        }

        /// <summary>
		/// (未設定)パワーピースのリストを作成して参照渡しにする
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static void setPowerPieces(ref System.Collections.Generic.List<Vector3> ppLists)
        {
            // The list is cleared first, so afterwards it holds only this scan's results, ordered
            // by row and then by column. Each cell whose powerType is anything other than none is
            // recorded as (x, y, 0).
            ppLists.Clear();
            for (int y = 0; y < Grid.height; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {
                    if (PieceMap[x * width + y] != null && PieceMap[x * width + y].powerType != PowerType.none)
                    {
                        Vector3 vec = new Vector3(x, y);
                        ppLists.Add(vec);
                    }
                }
            }
        }

        /// <summary>
		/// 	任意のステートを持っているギミックを探す。ステートは単数形
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static Vector3 findFirstCall(PieceState state)
        {
            // Rows form the outer loop, so the first match returned has the lowest row and, within
            // that row, the lowest column. nilVector3 means there was no match.
            for (int y = 0; y < Grid.height; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {
                    if (PieceMap[x * width + y] != null && pieceMap[x * width + y].state == state)
                    {
                        return new Vector3(x, y);
                    }
                }
            }
            return nilVector3;
        }

        /// <summary>
		/// 任意のステートのギミックのうち走査順で最後のものの位置を調べる
		/// </summary>
        /*--------------------------------------------------------------------------*/
        public static Vector2 getFinalCall(PieceState state)
        {
            // Same scan order as findFirstCall, but vec keeps being overwritten, so it ends on the
            // match with the highest row and, within that row, the highest column. The Vector3 is
            // returned as a Vector2, dropping z; with no match, the result is nilVector3 converted
            // the same way.
            Vector3 vec = nilVector3;
            for (int y = 0; y < Grid.height; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {

                    if (PieceMap[x * width + y] != null && pieceMap[x * width + y].state == state)
                    {
                        vec = new Vector3(x, y);
                    }
                }
            }
            return vec;
        }

        /// <summary>
		/// 侵食マスを育たせるときこの関数を用いてあるかを調べます
		/// </summary>
		/// <param name="pPos">基準の位置</param>
		/// <param name="state">depend</param>
		/// <param name="gimmick">trueに調べる</param>
        /*--------------------------------------------------------------------------*/
        public static Vector3 getErosionedPos(Vector3 pPos, PieceState state, bool gimmick = false)
        {
            // Neighbours are tried in the fixed order down (y - 1), left, right, up, and the first
            // one that canCreateNewGimmick accepts is returned, so spreading favours the lower
            // row. nilVector3 means no neighbour qualified.
            if (canCreateNewGimmick(pPos + Vector3.down, state, gimmick)) return pPos + Vector3.down;
            else if (canCreateNewGimmick(pPos + Vector3.left, state, gimmick)) return pPos + Vector3.left;
            else if (canCreateNewGimmick(pPos + Vector3.right, state, gimmick)) return pPos + Vector3.right;
            else if (canCreateNewGimmick(pPos + Vector3.up, state, gimmick)) return pPos + Vector3.up;
            return nilVector3;
        }

        /// <summary>
		/// 既にギミックが置かれていないかどうかを調べる
		/// </summary>
		/// <param name="pos">対象の位置</param>
		/// <param name="state">depend</param>
		/// <param name="gimmick">Trueの時に調べる（侵食用使用関数用）</param>
        /*--------------------------------------------------------------------------*/
        public static bool canCreateNewGimmick(Vector3 pos, PieceState state, bool gimmick = false)
        {
            // A cell qualifies when it is inside the grid and does not already hold a piece of the
            // same state. Without the gimmick flag, any gimmick in the cell also blocks it; with
            // the flag, other gimmicks may be chosen. Empty cells pass either way.
            if (checkArea(pos) && !isGimmickType(pos, state))
            {
                if (!gimmick && isGimmick(pos)) return false;
                else return true;

            }
            return false;
        }

        /// <summary>
		/// 引数のPosが特定の状態にギミックが置かれているかを調べる
		/// </summary>
		/// <param name="pos">対象の位置</param>
		/// <param name="state">depend</param>
        /*--------------------------------------------------------------------------*/
        public static bool isGimmickType(Vector3 pos, PieceState state)
        {
            // Matches by state alone, so a usual piece carrying that state counts as well as a
            // gimmick.
            if (checkArea(pos) && PieceMap[(int)pos.x * width + (int)pos.y] != null && pieceMap[(int)pos.x * width + (int)pos.y].state == state)
            {
                return true;
            }
            return false;
        }

        public static bool isGimmickType(int x, int y, PieceState state)
        {
            if (checkArea(x, y) && PieceMap[x * width + y] != null && pieceMap[x * width + y].state == state)
            {
                return true;
            }
            return false;
        }

        /// <summary>
		/// 侵食用のポジションを取得する
		/// </summary>
		/// <param name="candidates">参照渡し</param>
		/// <param name="state">depend</param>
		/// <param name="gimmick">true:ギミックあり</param>
        /*--------------------------------------------------------------------------*/
        public static void setErosionCandidates(ref System.Collections.Generic.List<Vector3> candidates, PieceState state, bool gimmick = false)
        {
            // Collects the matching cells whose spread target, as given by getErosionedPos, has
            // the smallest row. minY starts at Grid.height, above any valid row, so the first
            // target found sets it. A lower target clears the list and resets minY, and an equal
            // one appends. The list holds the source cells, not the targets.
            candidates.Clear();
            int minY = Grid.height;
            for (int y = 0; y < Grid.height; ++y)
            {
                for (int x = 0; x < Grid.width; ++x)
                {
                    Vector3 ver = new Vector3(x, y);
                    if (PieceMap[(int)ver.x * width + (int)ver.y] != null && pieceMap[(int)ver.x * width + (int)ver.y].state == state)
                    {
                        Vector3 basePos = getErosionedPos(ver, state, gimmick);
                        if (basePos == nilVector3) continue;
                        else if (basePos.y > minY) continue;
                        else if (basePos.y < minY)
                        {
                            candidates.Clear();
                            candidates.Add(ver);
                            minY = (int)basePos.y;
                        }
                        else candidates.Add(ver);
                    }
                }
            }
            // An empty result is replaced with a single nilVector3, so callers always get at least
            // one entry and must test for that marker.
            if (candidates.Count <= 0) candidates.Add(nilVector3);
        }

        /// <summary>
		/// 指定のステートのピースをランダムに取得してリストで返す
		/// </summary>
		/// <param name="state">depend</param>
		/// <param name="count">個数</param>
		/// <param name="limit">Y位置の上限を用いるか</param>
		/// <param name="lim">Y位置の上限</param>
        /*--------------------------------------------------------------------------*/
        public static System.Collections.Generic.List<GameScene.Object.Piece> GetRandomPiece(PieceState state, int count = 1, bool limit = false, int lim = 6)
        {
            System.Collections.Generic.List<GameScene.Object.Piece> rList = new System.Collections.Generic.List<GameScene.Object.Piece>();
            // The result of RandomManager.GetRandom is used as a list of flat cell indices visited
            // in order. Ready pieces of the wanted state are collected until count are found or
            // the list ends, so fewer than count may come back.
            int[] rand = RandomManager.GetRandom(GameScene.Object.Grid.Width * GameScene.Object.Grid.Height);
            for (int i = 0; i < rand.Length; ++i)
            {
                if (limit)
                {
                    // rand % width yields the row because the flat index is x * width + y. With
                    // lim 6, cells in rows 7 and up are skipped.
                    int y = rand[i] % GameScene.Object.Grid.width;
                    if (y > lim) continue;
                }
                GameScene.Object.Piece g = PieceMap[rand[i]];

                if (g && g.situation == PieceSituation.Ready &&
                    g.state == state)
                {
                    rList.Add(g);
                    // The count test follows the add, so a count of 0 or less still lets the first
                    // match through.
                    count--;
                    if (count <= 0) break;
                }
            }
            return rList;
        }

        /// <summary>
		/// ランダムなピースを指定のクラスから持ってくる。
		/// </summary>
		/// <param name="pClass">指定のクラスが必要</param>
		/// <param name="count">取得数</param>
		/// <param name="limit">Y位置の上限を用いるか</param>
		/// <param name="lim">Y位置の上限</param>
        /*--------------------------------------------------------------------------*/
        public static System.Collections.Generic.List<GameScene.Object.Piece> GetRandomPieceClass(PieceClass pClass, int count = 1, bool limit = false, int lim = 6)
        {
            System.Collections.Generic.List<GameScene.Object.Piece> rList = new System.Collections.Generic.List<GameScene.Object.Piece>();
            // Same selection as GetRandomPiece, but it filters by pieceClass and excludes pieces
            // in the crack state.
            int[] rand = RandomManager.GetRandom(GameScene.Object.Grid.Width * GameScene.Object.Grid.Height);
            for (int i = 0; i < rand.Length; ++i)
            {
                if (limit)
                {
                    int y = rand[i] % GameScene.Object.Grid.width;
                    if (y > lim) continue;
                }
                GameScene.Object.Piece g = PieceMap[rand[i]];

                if (g && g.situation == PieceSituation.Ready &&
                    g.pieceClass == pClass && g.state != PieceState.crack)
                {
                    rList.Add(g);
                    count--;
                    if (count <= 0) break;
                }
            }
            return rList;
        }

        /// <summary>
		/// 引数の近い座標にあるピースからランダムに選ぶ
		/// </summary>
		/// <param name="LastPos">ベースの位置</param>
		/// <param name="state">指定のステート</param>
		/// <param name="limit">上方向の範囲を制限するか</param>
        /*--------------------------------------------------------------------------*/
        public static GameScene.Object.Piece GetNearPiece(Vector3 LastPos, PieceState state, bool limit = false)
        {
            // Checks the four orthogonal neighbours using a literal stride of 9 and edge limits 0
            // and 8, that is a 9-by-9 grid, rather than width and height. The neighbour above (y +
            // 1) is checked below row 8, or with limit only below row 6, so with limit a piece at
            // row 6 has no upper neighbour considered.
            System.Collections.Generic.List<GameScene.Object.Piece> rList = new System.Collections.Generic.List<GameScene.Object.Piece>();
            if ((int)LastPos.x > 0)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x - 1) * 9 + (int)LastPos.y];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.x < 8)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x + 1) * 9 + (int)LastPos.y];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y < 8 && !limit || (limit && (int)LastPos.y < 6))
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y + 1)];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y > 0)
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y - 1)];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if (rList.Count > 0)
            {
                // One match is chosen uniformly; the method returns null when none qualify.
                int random = UnityEngine.Random.Range(0, rList.Count);
                return rList[random];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same four-neighbour scan as GetNearPiece, but it matches pieceClass and returns every
        /// match. No match gives null rather than an empty list, so callers must test for null.
        /// </summary>
        public static System.Collections.Generic.List<GameScene.Object.Piece> GetNearClassAll(Vector3 LastPos, PieceClass pclass, bool limit = false)
        {
            System.Collections.Generic.List<GameScene.Object.Piece> rList = new System.Collections.Generic.List<GameScene.Object.Piece>();
            if ((int)LastPos.x > 0)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x - 1) * 9 + (int)LastPos.y];
                if (g && g.pieceClass == pclass && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.x < 8)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x + 1) * 9 + (int)LastPos.y];
                if (g && g.pieceClass == pclass && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y < 8 && !limit || (limit && (int)LastPos.y < 6))
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y + 1)];
                if (g && g.pieceClass == pclass && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y > 0)
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y - 1)];
                if (g && g.pieceClass == pclass && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if (rList.Count > 0)
            {
                return rList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
		/// 逆に中心の近い座標を全部スキャンして返す
		/// </summary>
		/// <param name="LastPos">ベースの位置</param>
		/// <param name="state">指定のステート</param>
		/// <param name="limit">上方向の範囲を制限するか</param>
        /*--------------------------------------------------------------------------*/
        public static System.Collections.Generic.List<Object.Piece> GetNearPieceAll(Vector3 LastPos, PieceState state, bool limit = false)
        {
            // Same scan as GetNearPiece, but it returns all matches, and gives an empty list, not
            // null, when none qualify.
            System.Collections.Generic.List<GameScene.Object.Piece> rList = new System.Collections.Generic.List<GameScene.Object.Piece>();
            if ((int)LastPos.x > 0)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x - 1) * 9 + (int)LastPos.y];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.x < 8)
            {
                GameScene.Object.Piece g = PieceMap[((int)LastPos.x + 1) * 9 + (int)LastPos.y];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y < 8 && !limit || (limit && (int)LastPos.y < 6))
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y + 1)];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            if ((int)LastPos.y > 0)
            {
                GameScene.Object.Piece g = PieceMap[(int)LastPos.x * 9 + ((int)LastPos.y - 1)];
                if (g && g.state == state && g.situation == PieceSituation.Ready)
                {
                    rList.Add(g);
                }
            }
            return rList;
        }

        public static void RegenGim(GameScene.Object.Piece piece, SummonType SummonType, Vector3 pos)
        {
            // Only pos is bounds-checked. An existing piece is reclassified in place at its own
            // Position with the data for SummonType, while a null piece makes action create a new
            // one at pos.
            if (!checkArea((int)pos.x, (int)pos.y)) return;
            if (piece)
            {
                piece.ChooseClass((Vector2)piece.Position, PieceDataManager.GetPieceData((int)SummonType));
                return;
            }
            else
            {
                action.PieceInstantiate((int)pos.x, (int)pos.y, null, (int)SummonType);
            }
        }

        public static GameScene.Object.Piece RegenGim(SummonType SummonType, Vector3 pos, bool onlyUsual = false)
        {
            if (!checkArea((int)pos.x, (int)pos.y)) return null;
            // An occupied cell is reused only when onlyUsual is false, or when the occupant is a
            // usual piece with no power; otherwise nothing changes and null is returned. An empty
            // cell gets a new piece from action.
            GameScene.Object.Piece g = PieceMap[(int)pos.x * Grid.width + (int)pos.y];
            if (g)
            {
                if (!onlyUsual || (g.pieceClass == PieceClass.UsualPiece && g.powerType == PowerType.none))
                {
                    g.ChooseClass((Vector2)g.Position, PieceDataManager.GetPieceData((int)SummonType));
                    return g;
                }
            }
            else
                if (!g)
            {
                return action.PieceInstantiate((int)pos.x, (int)pos.y, null, (int)SummonType);
            }
            return null;
        }

        public static GameScene.Object.Piece RegenGim(SummonType SummonType, int pos)
        {
            // pos is a flat index split with a literal 9: pos 31 gives column 31 / 9 = 3 and row
            // 31 % 9 = 4. Any negative pos yields a negative quotient or remainder and fails
            // checkArea.
            if (!checkArea(pos / 9, pos % 9)) return null;
            GameScene.Object.Piece g = PieceMap[pos];
            if (g)
            {
                g.ChooseClass((Vector2)g.Position, PieceDataManager.GetPieceData((int)SummonType));
                return g;
            }
            else
            {
                return action.PieceInstantiate((int)(pos / 9), (int)(pos % 9), null, (int)SummonType);
            }
        }

        /// <summary>
		/// 指定したピースを指定したステートに変化させる。
		/// </summary>
		/// <param name="piece">対象のピース</param>
		/// <param name="state">指定ステート</param>
        /*--------------------------------------------------------------------------*/
        public bool ChangeStateAndCheck(GameScene.Object.Piece piece, PieceState state)
        {
            // RuleCheck runs after the state change for every state except sle, and
            // action.DropPiece(0.38f) is requested whatever the state. false means piece was
            // missing and nothing was done.
            if (piece)
            {
                piece.ChangeState(state);
                if (state != PieceState.sle) piece.RuleCheck();
                action.DropPiece(0.38f);
                return true;
            }
            return false;
        }

        /// <summary>
		/// 任意のステートでかつピースが存在するかを調べダメージを与える
		/// </summary>
		/// <param name="state">depend</param>
		/// <param name="utilizer">誰がダメージを与えたのか</param>
		/// <param name="count">対象数</param>
		/// <param name="par">パーティクルを起動するかどうか</param>
        /*--------------------------------------------------------------------------*/
        public bool GimmickDamage(PieceState state, GameScene.Object.Piece utilizer, int count = 1, int par = 0)
        {
            // Picks up to count random Ready pieces in state through GetRandomPiece, with no row
            // limit. Each one is damaged with utilizer as the source and spawns particle par at
            // its position. Returns true if at least one piece was hit.
            bool b = false;
            System.Collections.Generic.List<GameScene.Object.Piece> pList = GetRandomPiece(state, count);
            foreach (GameScene.Object.Piece p in pList)
            {
                if (p)
                {
                    p.GimmickDamage(utilizer);

                    action.InstantiateParticle(p.Position, par);
                    b = true;
                }
            }
            if (b) return true;
            else return false;
        }

        /// <summary>
		/// 配置している場所の周りのピースを探して指定のステートに入れ替える
		/// </summary>
		/// <param name="LastPos">配置している位置</param>
		/// <param name="state">変更するステート</param>
        /*--------------------------------------------------------------------------*/
        public void Get2NearPieceAndChange(Vector3 LastPos, PieceState state)
        {
            // Visits the 3x3 block around LastPos, centre included, with hard-coded bounds 0 to 8
            // and 80 as the last flat index, matching a 9-by-9 grid. Only Ready pieces in the
            // normal state change, and they keep their type.
            int xStart = (int)LastPos.x;                            //配置した場所
            int yStart = (int)LastPos.y;
            for (int i = -1; i < 2; ++i)
            {
                for (int j = -1; j < 2; ++j)
                {
                    if ((xStart + i < 0) || (xStart + i > 8)) continue;
                    if ((yStart + j < 0) || (yStart + j > 8)) continue;
                    int obj = (xStart + i) * Grid.Width + (yStart + j);
                    // With x and y already held to 0 to 8, this only rejects an index when
                    // Grid.Width is not 9.
                    if (obj > 80 || obj < 0) continue;
                    GameScene.Object.Piece g = PieceMap[obj];

                    if (g && g.situation == PieceSituation.Ready &&
                        (int)g.State == (int)PieceState.normal)
                    {
                        g.ChangeState(state, g.type);
                    }
                }
            }
        }

        /// <summary>
		/// ランダムにあるピースをほかのギミックに入れ替える。
		/// </summary>
		/// <param name="state">depend</param>
		/// <param name="count">入れ替え数</param>
		/// <param name="newState">入れ替えるステート</param>
		/// <param name="par">パーティクルを起動するか</param>
		/// <param name="limit">Y位置の上限</param>
        /*--------------------------------------------------------------------------*/
        public bool RandomPieceChangeState(PieceState state, int count, PieceState newState, int par, int limit)
        {
            bool b = false;
            // limit is passed as lim with the row limit switched on, so only pieces at row limit
            // or below can be chosen. Each chosen piece changes to newState, runs RuleCheck and
            // spawns particle par.
            System.Collections.Generic.List<GameScene.Object.Piece> pList = GetRandomPiece(state, count, true, limit);
            foreach (GameScene.Object.Piece p in pList)
            {
                if (p)
                {
                    p.ChangeState(newState);
                    p.RuleCheck();
                    action.InstantiateParticle(p.Position, par);
                    b = true;
                }
            }
            // true when at least one piece changed.
            return b;
        }


        /// <summary>
		/// 近いマス目を探してその範囲にあるブロックをランダムに変更させる
		/// </summary>
		/// <param name="LastPos">指定の位置</param>
		/// <param name="state">入れ替えるステート</param>
		/// <param name="count">入れ替え数</param>
		/// <param name="numMas">マスの数</param>
		/// <param name="newId">新しいID</param>
		/// <param name="particle">パーティクルを起動するか</param>
        /*--------------------------------------------------------------------------*/
        public void GetNearMaseXPiece(Vector3 LastPos, PieceState state, int count, int numMas, int newId, int particle)
        {
            int xStart = (int)LastPos.x;                            //配置した場所
            int yStart = (int)LastPos.y;
            System.Collections.Generic.List<Vector3> vectorList = new System.Collections.Generic.List<Vector3>();
            // The square runs from -(numMas - 1) to numMas - 1 on each axis, so numMas 2 covers
            // the 3x3 block and numMas 3 the 5x5, minus the centre and off-grid cells. A numMas of
            // 1 or less gives an empty list.
            for (int i = -(numMas - 1); i < numMas; ++i)
            {
                for (int j = -(numMas - 1); j < numMas; ++j)
                {
                    if (i == 0 && j == 0) continue;
                    Vector3 ver = new Vector3(LastPos.x + i, LastPos.y + j);
                    if (!checkArea((int)ver.x, (int)ver.y)) continue;
                    vectorList.Add(ver);
                }
            }

            // rand[i] is used as an index into vectorList, so it sets the order in which candidate
            // cells are visited.
            int[] rand = RandomManager.GetRandom(vectorList.Count);
            for (int i = 0; i < vectorList.Count; ++i)
            {
                GameScene.Object.Piece g = PieceMap[(int)vectorList[rand[i]].x * Grid.Width + (int)vectorList[rand[i]].y];
                // Empty cells, and Ready cells in state, are rebuilt through RegenGim as
                // SummonType newId with a particle, and each one uses up one from count. Because
                // the count check follows, a count of 0 or less handles at most the first visited
                // cell.
                if (!g || (g && g.state == state && g.situation == PieceSituation.Ready))
                {
                    // A null g makes RegenGim create a new piece at the cell, while an existing g
                    // is reclassified in place.
                    RegenGim(g, (SummonType)newId, vectorList[rand[i]]);
                    action.InstantiateParticle(vectorList[rand[i]], particle);
                    count--;
                }
                if (count <= 0) return;
            }
        }

    }
}
