/*
 * Each accepted hit sets the piece to Moving and starts one step. A breadth-first search from each
 * of the four neighbouring cells counts how many steps are needed to stand beside a target, and
 * the move coroutine swaps into a random neighbour among those with the lowest cost. After the
 * swap settles, WaitforCheck restores Ready and either wins, if a target is adjacent, or re-arms
 * damage. UnlimitedEndOfTurn runs the same adjacency check. The queue, cost grid and per-direction
 * costs are shared fields, rebuilt on every search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Manager;

namespace GameScene.Object
{
    /// <summary>
    /// The walker moves one cell per damage along a shortest path toward any flower_selnorio,
    /// teddy_maki or valley_otani piece. It wins once one of them is next to it.
    /// </summary>
    public class RevelKagura : Gimmick
    {
        /// <summary>
        /// Marks a cell in costOfWay as not yet reached by the current search.
        /// </summary>
        const int NO_SEARCH = -1;
        /// <summary>
        /// Sentinel cost for a direction that is off the board, blocked by a gimmick or without any
        /// route to a target.
        /// </summary>
        const int NOT_FOUND_GOAL = 9999;

        enum Direct { UP, RIGHT, DOWN, LEFT }

        bool isDamaged;
        int minCost;
        Queue<Vector3> postQue = new Queue<Vector3>();
        /// <summary>
        /// One step count per board cell, indexed x * Grid.Width + y, for the search in progress.
        /// </summary>
        int[] costOfWay = new int[Grid.Width * Grid.Height];
        Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {


            PieceManager.action.LoadParticle(54);
        }
        public override void SkillWait(int round)
        {

        }

        public override void SkillDelete()
        {

        }
        public override void SkillDamage()
        {
            damageAction();
        }

        // 自身が受けたダメージ

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageAction();
        }

        // 自身が受けたダメージ
        public override void GimmickDamage(Piece gim = null)
        {
            damageAction();
        }

        // 自身が受けたダメージ
        public override void Damage(int x, int y)
        {
            damageAction();
        }

        void damageAction()
        {
            // Blocks further hits until WaitforCheck or BeginOfTurn clears the flag, so
            // simultaneous hits give one step.
            if (isDamaged) return;

            isDamaged = true;
            Situation = PieceManager.PieceSituation.Moving;

            int rndIdx = Random.Range(0, 3);
            PlaySound(1, rndIdx);

            moveToJunkie();
        }

        public override void BeginOfTurn()
        {
            isDamaged = false;

        }

        public override void UnlimitedEndOfTurn()
        {
            if (isJunkieAround(LastPos))
            {
                Win();
                return;
            }
        }

        void moveToJunkie()
        {
            setFourSideGoalCosts();
            // If all four directions return the sentinel, minCost stays 9999 and move returns at
            // once.
            minCost = getMinCost();
            Container.runCortian(move);
        }

        void setFourSideGoalCosts()
        {
            goalCosts[Direct.UP] = getGoalCost(LastPos + Vector3.up);
            goalCosts[Direct.RIGHT] = getGoalCost(LastPos + Vector3.right);
            goalCosts[Direct.DOWN] = getGoalCost(LastPos + Vector3.down);
            goalCosts[Direct.LEFT] = getGoalCost(LastPos + Vector3.left);
        }

        int getMinCost()
        {
            int cost = NOT_FOUND_GOAL;
            // Keeps the smallest of the four costs; ties are broken later in move by random
            // choice.
            foreach (KeyValuePair<Direct, int> C in goalCosts)
            {
                if (cost > C.Value)
                {
                    cost = C.Value;
                }
            }

            return cost;
        }

        IEnumerator move()
        {
            // 動けるとこなかった時早期リターン
            if (minCost == NOT_FOUND_GOAL)
            {
                Situation = PieceManager.PieceSituation.Ready;
                yield break;
            }

            Direct direct = Direct.UP;
            Vector3 nextPos = new Vector3();

            while (true)
            {
                // Draws random directions until one matches minCost, which came from these same
                // four values, so the loop ends. Example: with UP 3, RIGHT 2, DOWN 2 and LEFT
                // 9999, it keeps drawing until RIGHT or DOWN comes up.
                direct = PieceManager.RandEnum<Direct>();

                // 一番コストの少ない方角を選ぶまでループ
                if (goalCosts[direct] == minCost)
                {
                    Debug.Log(direct + " に進む");
                    getDirectPosition(direct, ref nextPos);
                    PieceManager.gimSwapTime = 0.1f;
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    //次のゴールへ進もうとして、スワップ処理中にゴールにめり込む事があるので即値にしました。
                    if (PieceManager.isGimmick(nextPos,false) == false)
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.3f);
                    }
                    else
                    {
                        moveToJunkie();
                    }
                    // These two calls run whether the swap happened or a new search was started.
                    EndSwapAnimation(0.5f);
                    Container.runCortian(WaitforCheck);
                    break;
                }
            }
        }
        IEnumerator WaitforCheck()
        {
            //次のゴールへ進もうとして、スワップ処理中にゴールにめり込む事があるので即値にしました。
            yield return new WaitForSeconds(0.3f);
            // Ready is restored before the win check, but isDamaged is cleared only when no target
            // is adjacent, so after a win, hits stay blocked until BeginOfTurn.
            Situation = PieceManager.PieceSituation.Ready;

            if (isJunkieAround(LastPos))
            {
                yield return new WaitForSeconds(0.2f);
                Win();
            }
            else
            {
                isDamaged = false;
            }

        }

        void Win()
        {
            // Selects the walker's own effect: particle 203 if any teddy_maki piece was present,
            // otherwise 202.
            bool hasTeady = false;

            for (int i = 0; i < 81; i++)
            {
                Piece p = PieceManager.PieceMap[i];
                if (p)
                {
                    // flower_selnorio and valley_otani pieces are removed with particle 202, and
                    // teddy_maki pieces with particle 203.
                    if (p.state == PieceManager.PieceState.flower_selnorio || p.state == PieceManager.PieceState.valley_otani)
                    {
                        PieceManager.action.InstantiateParticle(p.Position, 202);
                        p.ScaleAndDestroy();
                    }
                }

                if (p && p.state == PieceManager.PieceState.teddy_maki)
                {
                    hasTeady = true;
                    PieceManager.action.InstantiateParticle(p.Position, 203);
                    p.ScaleAndDestroy();
                }
            }

            if (hasTeady)
            {
                PieceManager.action.InstantiateParticle(Position, 203);
            }
            else
            {
                PieceManager.action.InstantiateParticle(Position, 202);

            }
            PlaySound(0, 3);

            Debug.Log("ゲーム終了");

            // Sets the puzzle score to 3000 before reporting the target's death to the container.
            GameManager.action.PuzzleScore = 3000;
            Container.CheckTargetDie(false, 0, 1);
        }

        void getDirectPosition(Direct direct, ref Vector3 nextPos)
        {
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

        void initSearch(Vector3 startPos)
        {
            // Resets every cell to NO_SEARCH and seeds the queue with the start cell at cost 0.
            postQue.Clear();
            postQue.Enqueue(startPos);

            for (int i = 0; i < costOfWay.Length; ++i)
            {
                costOfWay[i] = -1;
            }

            setWayCost(startPos, 0);
        }

        int getGoalCost(Vector3 startPos)
        {
            // A neighbour that is outside the board or holds a gimmick cannot be entered, so its
            // direction gets the sentinel without searching.
            if (PieceManager.checkArea(startPos) == false || PieceManager.isGimmick(startPos,false))
            {
                return NOT_FOUND_GOAL;
            }

            initSearch(startPos);

            while (postQue.Count != 0)
            {
                // 幅優先
                Vector3 p = postQue.Dequeue();
                // Breadth-first order dequeues cells by increasing cost, so the first cell beside
                // a target gives the shortest route. The +1 counts the walker's step into the
                // start cell; for example, a start cell already touching a target costs 0 + 1 = 1.
                if (isJunkieAround(p))
                {
                    return getWayCost(p) + 1;
                }

                setNextSearch(p, Vector3.up);
                setNextSearch(p, Vector3.right);
                setNextSearch(p, Vector3.down);
                setNextSearch(p, Vector3.left);
            }

            // ゴールなし
            return NOT_FOUND_GOAL;
        }

        bool isJunkieAround(Vector3 pos)
        {
            int X = (int)pos.x;
            int Y = (int)pos.y;
            // Checks the four orthogonal neighbours; cells outside the board never count as
            // targets, through isJunkiy's area check.
            if (isJunkiy(X, Y + 1) || isJunkiy(X + 1, Y) ||
                isJunkiy(X, Y - 1) || isJunkiy(X - 1, Y))
            {
                return true;
            }
            return false;
        }

        void setNextSearch(Vector3 nowPos, Vector3 direction)
        {
            Vector3 nextPos = nowPos + direction;
            // Only in-board cells without a gimmick are walked through, so gimmicks act as walls
            // for the route.
            if (PieceManager.checkArea(nextPos) &&
                PieceManager.isGimmick(nextPos, false) == false &&
                isNeedSearch(nowPos, direction))
            {
                postQue.Enqueue(nextPos);
                setWayCost(nextPos, getWayCost(nowPos) + 1);
            }
        }

        bool isNeedSearch(Vector3 pos, Vector3 direct)
        {
            Vector3 nextPos = pos + direct;
            // With unit steps in breadth-first order, a reached cell never gets a cheaper cost
            // later, so in practice only unreached cells pass.
            if (getWayCost(nextPos) == NO_SEARCH || getWayCost(nextPos) > getWayCost(pos) + 1)
            {
                return true;
            }
            return false;
        }

        void setWayCost(Vector3 pos, int cost)
        {
            // Uses x * Grid.Width + y, the same layout used to index PieceMap in the move code.
            costOfWay[(int)pos.x * Grid.Width + (int)pos.y] = cost;
        }

        int getWayCost(Vector3 pos)
        {
            return costOfWay[(int)pos.x * Grid.Width + (int)pos.y];
        }

        bool isJunkiy(int x, int y)
        {
            if (PieceManager.checkArea(x, y))
            {
                Piece p = PieceManager.PieceMap[x * Witdh + y];
                if (p)
                {
                    if (p.state == PieceManager.PieceState.flower_selnorio || p.state == PieceManager.PieceState.teddy_maki || p.state == PieceManager.PieceState.valley_otani)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
