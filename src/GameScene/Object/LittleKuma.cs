/*
 * Runs a gimmick that, at the end of each turn, steps one cell along a shortest free route toward
 * a piece whose state equals Tg[0]; when it ends up beside such a piece, the game is lost. The
 * route cost is found by a breadth-first search over the grid that skips cells outside the area
 * and gimmick cells. That search is run once for each of the four neighbouring cells, and a random
 * direction with the lowest cost is taken. A wait counter in sozai[4] freezes it for some turns. A
 * hit from a Tg[1] piece pushes it away from a Tg[0] piece, and SkillDelete lowers Hp until it is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using System;

namespace GameScene.Object
{
    public class LittleKuma : Gimmick
    {
        /// <summary>
        /// NO_SEARCH marks an unvisited cell in costOfWay. NOT_FOUND_GOAL is the cost given when no
        /// route exists or the first cell is blocked; move treats a minimum equal to it as having
        /// nowhere to go.
        /// </summary>
        const int NO_SEARCH = -1;
        const int NOT_FOUND_GOAL = 9999;

        enum Direct
        {
            UP, RIGHT, DOWN, LEFT
        }

        /// <summary>
        /// Continue, isDamaged, isPassBegin and isEnd are all reset in BeginOfTurn and only hold
        /// for the current turn.
        /// </summary>
        bool Continue = false;
        bool isDamaged = false;
        bool isPassBegin = false;
        bool isEnd = false;
        int minCost = 0;
        /// <summary>
        /// postQue and costOfWay are scratch buffers that every getGoalCost call clears and
        /// refills, so the four direction searches must run one after another.
        /// </summary>
        Queue<Vector3> postQue = new Queue<Vector3>();
        int[] costOfWay = new int[Grid.Width * Grid.Height];
        /// <summary>
        /// Holds the route cost for each of the four neighbours. setFourSideGoalCosts fills it,
        /// getMinCost reads it, and move picks from it.
        /// </summary>
        Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();
        /// <summary>
        /// The cell it was placed on; Action swaps it back here when the player continues.
        /// </summary>
        Vector2 startPosition =new Vector2(0,0);


        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            startPosition = pos;
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(9);
        }

        public override void SkillWait(int round)
        {
            // The counter is set to round + 1 because BeginOfTurn decrements it before EndOfTurn
            // checks it. With round 2 the counter reads 2 and then 1 at two ends of turn, so two
            // moves are skipped; on the third turn it reaches 0 and the colour is restored.
            sozai[4] = round + 1;
            Debug.Log("スキルWait");
            Debug.Log("waitround: " + sozai[4]);
            PlaySound(0,3);
            Render.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        public override void SkillDelete()
        {
            Debug.Log("デリート");
            damageAction();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
        }

        public override void Damage(int x, int y)
        {
            PlaySound(0,0);
        }

        public override void GimmickDamage(Piece gim = null)
        {
            // Only damage from a piece whose state equals Tg[1] moves it; every other gimmick hit
            // is ignored.
            if (gim && (int)gim.State == Tg[1])
            {
                GoAway();
            }
        }

        private void GoAway()
        {
            // Picks one random piece with state Tg[0] and moves one cell away from it.
            List<Piece> pieces = PieceManager.GetRandomPiece((PieceManager.PieceState)Tg[0], 1, false, 6);
            Vector3 pushDir = Vector3.zero;

            if (pieces != null)
            {
                // Tries up, down, right and then left, and takes the first neighbour that is in
                // bounds, farther from that piece and not a gimmick. For example, with this piece
                // at (3,3) and the target at (3,5), up gives (3,4), which is distance 1 and not
                // more than 2, so it is rejected; down gives (3,2), which is distance 3, so it is
                // taken.
                for (int i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0: pushDir = Vector3.up; break;
                        case 1: pushDir = Vector3.down; break;
                        case 2: pushDir = Vector3.right; break;
                        case 3: pushDir = Vector3.left; break;
                    }

                    Vector3 nextPos = LastPos + pushDir;

                    if (nextPos.x >= 0 && nextPos.x < Witdh && nextPos.y >= 0 && nextPos.y < Witdh)
                    {
                        foreach (Piece p in pieces)
                        {
                            if (p)
                            {
                                float playerDis = Vector3.Distance(LastPos, p.LastPos);
                                float dis = Vector3.Distance(nextPos, p.LastPos);

                                if (dis > playerDis && !PieceManager.isGimmick(nextPos, false))
                                {
                                    float time = 0.25f;
                                    PieceManager.SwapGimmickPiece(this.Container, Position, nextPos, time, 0f, false);

                                    EndSwapAnimation(time);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        private void damageAction()
        {
            // Marks the turn as damaged so that EndOfTurn skips this turn's move.
            isDamaged = true;
            Hp--;
            Debug.Log("Trafficker Hp" + Hp);

            if (Hp <= 0)
            {
                WaitDie();
                return;
            }
        }

        private void tellDeath()
        {
            Container.ScaleAndDestroy(false, false, 0.3f);
        }

        public void exitAnim()
        {

        }

        public override void BeginOfTurn()
        {
            Container.drop = false;
            isDamaged = false;
            isEnd = false;
            isPassBegin = true;
            Continue = false;
            GameManager.PushContinue = false;

            // Counts the wait down once per turn and restores the normal colour when it reaches
            // zero.
            if (sozai[4] > 0)
            {
                sozai[4]--;

                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if (sozai[4] != 0)
                {
                    return;
                }
                else
                {
                    Render.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }

        public override void EndOfTurn()
        {
            Container.drop = false;

            // The guards in this order make the move happen at most once per turn. It must be
            // frozen no longer, BeginOfTurn must have run, this is the first EndOfTurn call since
            // then, and it must not have been hit this turn.
            if (sozai[4] > 0)
            {
                return;
            }

            if (!isPassBegin)
            {
                return;
            }

            isPassBegin = false;

            if (isEnd)
            {
                return;
            }

            isEnd = true;

            if (isDamaged)
            {
                return;
            }

            // Being next to a target already ends the game without moving.
            if (isJunkieAround(LastPos))
            {
                PlaySound(0, 2);
                Debug.Log("ゲーム終了");
                GameManager.action.Lost();
                return;
            }

            // Moving stays set until WaitforCheck or the no-route branch in move puts it back to
            // Ready.
            Situation = PieceManager.PieceSituation.Moving;

            moveToJunkie();
        }

        private void moveToJunkie()
        {
            setFourSideGoalCosts();

            // minCost must be computed before the coroutine starts, because move only compares
            // goalCosts with it.
            minCost = getMinCost();

            Container.runCortian(move);
        }

        private void setFourSideGoalCosts()
        {
            goalCosts[Direct.UP] = getGoalCost(LastPos + Vector3.up);
            goalCosts[Direct.RIGHT] = getGoalCost(LastPos + Vector3.right);
            goalCosts[Direct.DOWN] = getGoalCost(LastPos + Vector3.down);
            goalCosts[Direct.LEFT] = getGoalCost(LastPos + Vector3.left);
        }

        private int getMinCost()
        {
            int minGoalCost = NOT_FOUND_GOAL;

            // Keeps the smallest value, starting from NOT_FOUND_GOAL. For UP 3, RIGHT 1, DOWN
            // NOT_FOUND_GOAL and LEFT 1 the result is 1.
            foreach (KeyValuePair<Direct, int> goalCost in goalCosts)
            {
                if (minGoalCost > goalCost.Value)
                {
                    minGoalCost = goalCost.Value;
                }
            }

            return minGoalCost;
        }

        IEnumerator move()
        {
            if (minCost == NOT_FOUND_GOAL)
            {
                Situation = PieceManager.PieceSituation.Ready;
                yield break;
            }

            Direct direct = Direct.UP;
            Vector3 nextPos = new Vector3();

            while (true)
            {
                // Draws random directions until one matches minCost; RIGHT and LEFT from the
                // example above are then equally likely. A match exists because minCost came from
                // these same values and the not-found case returned earlier.
                direct = PieceManager.RandEnum<Direct>();

                if (goalCosts[direct] == minCost)
                {
                    Debug.Log(direct + " に進む");
                    getDirectPosition(direct, ref nextPos);

                    PlaySound(0, 1);

                    PieceManager.gimSwapTime = 0.1f;
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);

                    // If the chosen cell is dropping, it does not swap and starts a fresh search
                    // and move instead.
                    if (!PieceManager.isGimmickDrop(nextPos, false))
                    {
                        PieceManager.SwapGimmickPiece(this.Container, Position, nextPos, 0.3f, 0f, false);
                    }
                    else
                    {
                        moveToJunkie();
                    }

                    EndSwapAnimation(0.5f);

                    // The check waits 0.5 s so that the swap has finished and LastPos holds the
                    // new cell.
                    Container.runCortian(WaitforCheck);
                    break;
                }
            }
        }

        private IEnumerator WaitforCheck()
        {
            yield return new WaitForSeconds(0.5f);

            Situation = PieceManager.PieceSituation.Ready;

            if (isJunkieAround(LastPos))
            {
                PlaySound(0, 2);
                Debug.Log("ゲーム終了");
                GameManager.action.Lost();
            }
        }

        private void getDirectPosition(Direct direct, ref Vector3 nextPos)
        {
            switch (direct)
            {
                case Direct.UP: nextPos = LastPos + Vector3.up; break;
                case Direct.RIGHT: nextPos = LastPos + Vector3.right; break;
                case Direct.DOWN: nextPos = LastPos + Vector3.down; break;
                case Direct.LEFT: nextPos = LastPos + Vector3.left; break;
                default: direct = Direct.UP; nextPos = LastPos + Vector3.up; break;
            }
        }

        private void initSearch(Vector3 startPos)
        {
            postQue.Clear();
            postQue.Enqueue(startPos);

            for (int i = 0; i < costOfWay.Length; i++)
            {
                costOfWay[i] = NO_SEARCH;
            }

            setWayCost(startPos, 0);
        }

        /// <summary>
        /// Returns the number of steps needed to stand beside a target, counting from the neighbour
        /// being tested, which is itself 1 step. If the neighbour already touches a target, the
        /// cost is 0 + 1 = 1; one cell farther gives 2.
        /// </summary>
        private int getGoalCost(Vector3 startPos)
        {
            if (!PieceManager.checkArea(startPos) || PieceManager.isGimmick(startPos, false) )
            {
                return NOT_FOUND_GOAL;
            }

            initSearch(startPos);

            while (postQue.Count != 0)
            {
                Vector3 nowPos = postQue.Dequeue();

                // Because BFS dequeues cells in order of cost, the first cell that touches a
                // target gives the lowest cost.
                if (isJunkieAround(nowPos))
                {
                    return getWayCost(nowPos) + 1;
                }

                setNextSearch(nowPos, Vector3.up);
                setNextSearch(nowPos, Vector3.right);
                setNextSearch(nowPos, Vector3.down);
                setNextSearch(nowPos, Vector3.left);
            }

            return NOT_FOUND_GOAL;
        }

        private bool isJunkieAround(Vector3 pos)
        {
            int x = (int)pos.x;
            int y = (int)pos.y;

            if (isJunkiy(x, y + 1) || isJunkiy(x + 1, y) || isJunkiy(x, y - 1) || isJunkiy(x - 1, y))
            {
                return true;
            }

            return false;
        }

        private void setNextSearch(Vector3 nowPos, Vector3 direction)
        {
            Vector3 nextPos = nowPos + direction;

            // A cell is queued only when it is inside the area, is not a gimmick, and is unvisited
            // or reached at a lower cost than recorded. Its cost is the current cell's cost plus
            // 1.
            if (PieceManager.checkArea(nextPos) && !PieceManager.isGimmick(nextPos, false) && isNeedSearch(nowPos, direction))
            {
                postQue.Enqueue(nextPos);
                setWayCost(nextPos, getWayCost(nowPos) + 1);
            }
        }

        private bool isNeedSearch(Vector3 pos, Vector3 direct)
        {
            Vector3 nextPos = pos + direct;

            if (getWayCost(nextPos) == NO_SEARCH || getWayCost(nextPos) > getWayCost(pos) + 1)
            {
                return true;
            }

            return false;
        }

        private void setWayCost(Vector3 pos, int cost)
        {
            // The flat index is x * Grid.Width + y, the same layout isJunkiy uses for PieceMap.
            costOfWay[(int)pos.x * Grid.Width + (int)pos.y] = cost;
        }

        private int getWayCost(Vector3 pos)
        {
            return costOfWay[(int)pos.x * Grid.Width + (int)pos.y];
        }

        private bool isJunkiy(int x, int y)
        {
            // Cells outside the area are checked first and count as no target.
            if (PieceManager.checkArea(x, y))
            {
                Piece piece = PieceManager.PieceMap[(int)x * Witdh + (int)y];

                if (piece && (int)piece.state == Tg[0])
                {
                    return true;
                }
            }

            return false;
        }

        private void WaitDie()
        {
            tellDeath();
        }

        public override void Action()
        {
            if (Continue)
            {
                return;
            }
            // The first PushContinue in a turn swaps it back to startPosition over 1 s. Continue
            // stops repeats until the next BeginOfTurn.
            if (GameManager.PushContinue)
            {
                Continue = true;
                Container.drop = false;
                PieceManager.SwapGimmickPiece(this.Container, Position, startPosition, 1f, 0f, false);
            }
        }
    }
}
