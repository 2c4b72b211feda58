/*
 * A boss-style piece that walks toward the nearest aoyama_naruse piece and ends the game once it
 * stands next to one. Skill hits and horizontal arrow power each take one HP through damageAction,
 * which updates the bossChild bar; match damage and ordinary gimmick damage do nothing. sozai[4]
 * holds a skill-imposed wait that BeginOfTurn counts down. Once the wait is zero or below,
 * EndOfTurn runs a breadth-first search from each of the four neighbouring cells, and the move
 * coroutine then takes one step in a cheapest direction. After the step, WaitforCheck and later
 * UnlimitedEndOfTurn test for an adjacent aoyama_naruse piece and call Win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class NaruseChoco : Gimmick
    {
        private enum Direct
        {
            UP,
            RIGHT,
            DOWN,
            LEFT
        }

        /// <summary>
        /// Marks a cell in costOfWay as not yet reached by the current search.
        /// </summary>
        private const int NO_SEARCH = -1;
        /// <summary>
        /// Sentinel cost meaning there is no route. Real search costs stay far below it, so
        /// getMinCost can start from it.
        /// </summary>
        private const int NOT_FOUND_GOAL = 9999;

        private bool isDamaged;
        /// <summary>
        /// Set when a step finishes in WaitforCheck and cleared in each BeginOfTurn, so
        /// UnlimitedEndOfTurn only checks for a win in a turn where this piece moved.
        /// </summary>
        private bool moved;
        /// <summary>
        /// Breadth-first frontier of cells, refilled by initSearch for each of the four searches.
        /// </summary>
        private Queue<Vector3> postQue = new Queue<Vector3>();
        /// <summary>
        /// Steps from the search start to each cell, indexed x * Grid.Width + y; for a width of 9,
        /// cell (2,3) sits at 21.
        /// </summary>
        private int[] costOfWay = new int[Grid.Width * Grid.Height];
        /// <summary>
        /// Cost for each neighbouring direction, filled by setFourSideGoalCosts before move reads
        /// it.
        /// </summary>
        private Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();
        private int minCost;
        /// <summary>
        /// Target cell handed to MiyaseMove, because that coroutine is started without arguments.
        /// </summary>
        private Vector3 nxtPOs = new Vector3();

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f);
        }
        
        public override void SkillWait(int round)
        {
            // BeginOfTurn decrements before EndOfTurn tests, so a round of 2 gives one still turn
            // (2 to 1) and the piece moves on the next (1 to 0).
            sozai[4] = round;
        }
        
        public override void SkillDelete()
        {
            // Setting Hp to 0 first makes the decrement in damageAction land at -1, so the piece
            // dies in a single call.
            Hp = 0;
            damageAction();
        } 
        public override void SkillDamage()
        {
            damageAction();
        }
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            // Only the horizontal arrow state hurts this piece; other power states are ignored.
            if (powerState == PieceManager.PieceState.arrowHorizontal)
            {
                damageAction();
            }
        }
        public override void GimmickDamage(Piece gim = null)
 		{

 		}
        public override void Damage(int x, int y)
        {
        }

        private void damageAction()
        {
            Hp--;
            bossChild.Damage(Hp, true);
            PieceManager.action.InstantiateParticle(Position, 218);
            
            if (Hp <= 0)
            {
                // The dead flag limits the death effects and CheckTargetDie to one run, even if
                // more hits arrive at or below zero HP.
                if (dead) return;
                dead = true;
                PlaySound(0, 3);
                PieceManager.action.InstantiateParticle(Position, 219);
                Container.CheckTargetDie(false);
            }
            else
            {
                // Random.Range with int bounds excludes the upper bound, so idx is 0, 1 or 2.
                int idx = UnityEngine.Random.Range(0, 3);
                PlaySound(1, idx);
            }
        }

        public override void BeginOfTurn()
        {
            // Counts the wait down every turn with no floor, so it goes negative once the wait is
            // over and the piece keeps moving every turn.
            sozai[4]--;
            isDamaged = false;
            moved = false;
        }

        public override void EndOfTurn()
        {
            // Moves only when no wait remains; Situation is set to Moving before the coroutine
            // starts.
            if (sozai[4] > 0) return;
            Situation = PieceManager.PieceSituation.Moving;
            moveToJunkie();
        }

        public override void UnlimitedEndOfTurn()
        {
            if (moved && isJunkieAround(LastPos))
            {
                Win();
            }
        }

        private void moveToJunkie()
        {
            setFourSideGoalCosts();
            minCost = getMinCost();
            // goalCosts and minCost must be filled before the coroutine starts, because move reads
            // both of them.
            Container.runCortian(move);
        }
        /// <summary>
        /// 自分の上下左右に何手でnearJunk(隣接カビンカなら1が返る)に到達できるか。
        /// </summary>
        private void setFourSideGoalCosts()
        {
            // Each entry counts the step into that neighbour plus the search cost from it, so a
            // neighbour that already touches the target scores 1.
            goalCosts[Direct.UP] = getGoalCost(LastPos + Vector3.up);
            goalCosts[Direct.RIGHT] = getGoalCost(LastPos + Vector3.right);
            goalCosts[Direct.DOWN] = getGoalCost(LastPos + Vector3.down);
            goalCosts[Direct.LEFT] = getGoalCost(LastPos + Vector3.left);
        }

        /// <summary>
        /// 最小の手数を返す。
        /// </summary>
        private int getMinCost()
        {
            // Starting at NOT_FOUND_GOAL keeps the result at 9999 when all four directions are
            // unreachable. For UP 3, RIGHT 9999, DOWN 2, LEFT 2 it returns 2.
            int cost = NOT_FOUND_GOAL;
            foreach (var goalCost in goalCosts)
            {
                if (cost > goalCost.Value)
                {
                    cost = goalCost.Value;
                }
            }

            return cost;
        }

        private IEnumerator move()
        {
            // With no reachable target, the piece returns to Ready without moving.
            if (minCost == NOT_FOUND_GOAL)
            {
                Situation = PieceManager.PieceSituation.Ready;
                yield break;
            }

            Direct direct = Direct.UP;
            Vector3 nextPos = new Vector3();
            
            while(true)
            {
                // Draws random directions until one matches minCost; in the example above either
                // DOWN or LEFT may win. A match exists because minCost was taken from goalCosts.
                direct = PieceManager.RandEnum<Direct>();
                if(goalCosts[direct] == minCost)
                {
                    Debug.Log(direct + " に進む");
                    getDirectPosition(direct, out nextPos);
                    PieceManager.gimSwapTime = 0.1f;
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    // A free target cell is swapped into directly. An occupied one is handed to
                    // MiyaseMove, which jumps to a random free cell around it.
                    if (!PieceManager.isGimmick(nextPos))
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos);
                        EndSwapAnimation();
                        Container.runCortian(WaitforCheck);
                    }
                    else
                    {
                        nxtPOs = nextPos;
                        Container.runCortian(MiyaseMove);
                    }
                    
                    break;
                }
            }
        }
        
        private IEnumerator MiyaseMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            int cnt = 0;

            // Makes a single jump. The counter only advances after a swap into an empty cell or
            // onto a dropping piece.
            while (cnt < 1)
            {
                Vector3 nextPos =
                    PieceManager.getAroundNoGimmickSpaceRandomly(nxtPOs, true);

                // nilVector3 means there is no free space around the target; the loop ends and the
                // win check still runs.
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int) nextPos.x * Grid.Width + (int) nextPos.y];
                    if (gim == null || (gim != null && gim.drop)) PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else continue;
                    cnt++;
                    // The 0.42 s wait covers the 0.4 s swap requested above.
                    yield return new WaitForSeconds(0.42f);
                }
                else break;
            }

            Container.runCortian(WaitforCheck);
            
            // Only a Moving situation is reset, so any other situation set in the meantime stays
            // in place.
            if (Situation == PieceManager.PieceSituation.Moving)
                Situation = PieceManager.PieceSituation.Ready;
        }

        IEnumerator WaitforCheck()
        {
            // Lets the swap animation settle before the piece is marked Ready and tested for a
            // win.
            yield return new WaitForSeconds(0.3f);
            Situation = PieceManager.PieceSituation.Ready;
            moved = true;
            if (isJunkieAround(LastPos))
            {
                yield return new WaitForSeconds(0.2f);
                Win();
            }
        }

        private void Win()
        {
            PieceManager.action.InstantiateParticle(Position, 220);
            GameOverProcess.action.QuitGame();
        }

        private void getDirectPosition(Direct direct, out Vector3 nextPos)
        {
            // Maps a direction to the neighbouring cell of LastPos, using the same offsets as
            // setFourSideGoalCosts.
            switch (direct)
            {
                case Direct.UP:
                    nextPos = LastPos + Vector3.up;
                    break;
                case Direct.RIGHT:
                    nextPos = LastPos + Vector3.right;
                    break;
                case Direct.DOWN:
                    nextPos = LastPos + Vector3.down;
                    break;
                case Direct.LEFT:
                    nextPos = LastPos + Vector3.left;
                    break;
                default:
                    direct = Direct.UP;
                    nextPos = LastPos + Vector3.up;
                    break;
            }
        }

        /// <summary>
        /// 検索前の初期化を行う。
        /// </summary>
        private void initSearch(Vector3 startPos)
        {
            // Clears the previous search: empties the queue, marks every cell NO_SEARCH and gives
            // the start a cost of 0.
            postQue.Clear();
            postQue.Enqueue(startPos);
            for (int i = 0; i < costOfWay.Length; i++)
            {
                costOfWay[i] = NO_SEARCH;
            }

            setWayCost(startPos, 0);
        }
        private int getGoalCost(Vector3 startPos)
        {
            // A start outside the board or on a gimmick cannot be entered, so that direction
            // scores as unreachable.
            if (!PieceManager.checkArea(startPos) || PieceManager.isGimmick(startPos))
            {
                return NOT_FOUND_GOAL;
            }

            initSearch(startPos);
            while (postQue.Count != 0)
            {
                Vector3 pos = postQue.Dequeue();
                // In breadth-first order the first dequeued cell next to a target has the fewest
                // steps. Adding 1 counts the step from the current position into the start: a
                // start that touches the target gives 1, and a touching cell at cost 2 gives 3.
                if (isJunkieAround(pos))
                {
                    return getWayCost(pos) + 1;  
                }

                setNextSearch(pos, Vector3.up);
                setNextSearch(pos, Vector3.right);
                setNextSearch(pos, Vector3.down);
                setNextSearch(pos, Vector3.left);
            }

            return NOT_FOUND_GOAL;
        }

        private bool isJunkieAround(Vector3 pos)
        {
            int x = (int)pos.x;
            int y = (int)pos.y;

            // Checks the four orthogonal neighbours; isJunkiy rejects coordinates off the board.
            if (isJunkiy(x, y + 1) || isJunkiy(x +1, y ) || isJunkiy(x, y - 1 ) || isJunkiy(x - 1, y) ) //上下左右をチェック
            {
                return true;
            }

            return false;
        }

        private void setNextSearch(Vector3 nowPos, Vector3 direction)
        {
            Vector3 pos = nowPos + direction;
            if (PieceManager.checkArea(pos))
            {
                Piece gim = PieceManager.PieceMap[(int) pos.x * Witdh + (int) pos.y];
                // The search passes through empty cells, usual pieces and cloud-state pieces; any
                // other gimmick blocks it.
                if (!gim || gim.pieceClass == PieceManager.PieceClass.UsualPiece ||
                    gim.state == PieceManager.PieceState.cloud)
                {
                    if (isNeedSearch(nowPos, direction))
                    {
                        postQue.Enqueue(pos);
                        setWayCost(pos, getWayCost(nowPos)+1);
                    }
                }
            }
        }

        private bool isNeedSearch(Vector3 pos, Vector3 direct)
        {
            Vector3 nextPos = pos + direct;
            // A cell is queued if it is unreached or this route is shorter, so each cell keeps its
            // lowest known step count.
            if (getWayCost(nextPos) == NO_SEARCH || getWayCost(nextPos) > getWayCost(pos)+1)
            {
                return true;
            }

            return false;
        }

        private void setWayCost(Vector3 pos, int cost)
        {
            costOfWay[(int)pos.x * Grid.Width + (int)pos.y] = cost;
        }

        private int getWayCost(Vector3 pos)
        {
            return costOfWay[(int)pos.x * Grid.Width + (int)pos.y];
        }

        private bool isJunkiy(int x, int y)
        {
            if (PieceManager.checkArea(x, y))
            {
                Piece gim = PieceManager.PieceMap[x * Witdh + y];
                // Only a piece in the aoyama_naruse state counts as a target.
                if (gim && gim.state == PieceManager.PieceState.aoyama_naruse)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
