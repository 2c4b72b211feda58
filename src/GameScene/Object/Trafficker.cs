/*
 * A gimmick that walks toward the nearest junkie piece each turn and loses the game when a move
 * ends next to one. BeginOfTurn must run before EndOfTurn: it resets the per-turn flags and counts
 * down the skill wait in sozai[4]. On EndOfTurn, if no wait remains and the piece was not hit,
 * MoveToJunkie runs a breadth-first search from each of the four neighbouring cells, stores the
 * costs in goalCosts, and starts move, which steps toward a cheapest side. Hits lower Hp and
 * remove the piece at zero. After a continue, Action sends it back to its start cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class Trafficker : Gimmick
    {
        /// <summary>
        /// Marks a cell in costOfWay that the search has not reached yet.
        /// </summary>
        private const int NO_SEARCH = -1;
        /// <summary>
        /// Cost meaning no junkie is reachable; it is also the starting value in getMinCost.
        /// </summary>
        private const int NOT_FOUND_GOAL = 9999;

        private enum Direct
        {
            UP = 0,
            RIGHT = 1,
            DOWN = 2,
            LEFT = 3,
        }

        /// <summary>
        /// Breadth-first queue of cells still to expand.
        /// </summary>
        private Queue<Vector3> postQue = new Queue<Vector3>();


        /// <summary>
        /// Steps from the search start to each cell, indexed x * Grid.Width + y, and refilled for
        /// each of the four neighbour searches.
        /// </summary>
        private int[] costOfWay = new int[Grid.Width * Grid.Height];

        /// <summary>
        /// For each side, the path cost from that neighbour to a cell next to a junkie, plus one
        /// for the step into the neighbour.
        /// </summary>
        private Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();

        /// <summary>
        /// Keeps Action from sending the piece home more than once per continue. BeginOfTurn clears
        /// it together with GameManager.PushContinue.
        /// </summary>
        private bool Continue;

        /// <summary>
        /// The cell the piece was placed on, used as the return point after a continue.
        /// </summary>
        private Vector2 startPosition = new Vector2(0, 0);

        private bool startParticle = false;
        /// <summary>
        /// Makes this turn's EndOfTurn skip the move after a hit.
        /// </summary>
        private bool isDamaged = false;
        /// <summary>
        /// Makes EndOfTurn act only after a BeginOfTurn, while isEnd limits it to one move per
        /// turn.
        /// </summary>
        private bool isPassBegin = false;
        private bool isEnd = false;

        private int minCost = 0;


        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            startPosition = pos;
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(9);
            GameObject k = PieceManager.action.InstantiateParticle(pos, Pa[0], -1, Animator.transform);
            if (k)
            {
                particle = k.GetComponent<ParticleSystem>();
            }
        }

        public override void SkillWait(int round)
        {
            // One extra round is stored because BeginOfTurn counts down before EndOfTurn checks.
            // E.g. round 2 stores 3; the next two turns leave 2 and 1 and skip the move, and the
            // third reaches 0 and moves.
            sozai[4] = round + 1;

            Debug.Log("スキルWait");
            Debug.Log("waitround: " + sozai[4]);


            PlaySound(0, 3);


            startParticle = true;
            if (particle)
            {
                particle.Play();
            }
        }

        public override void SkillDelete()
        {
            Debug.Log("デリート");
            damageAction();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Debug.Log("パワーダメージ");
            damageAction();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Debug.Log("ギミックダメージ");
            damageAction();
        }


        void damageAction()
        {
            // Marking the hit makes this turn's EndOfTurn skip the move.
            isDamaged = true;
            Hp -= 1;
            Debug.Log("Trafficker Hp" + Hp);
            if (Hp <= 0)
            {
                WaitDie();
                return;
            }
        }

        void tellDeath()
        {
            Container.ScaleAndDestroy();
        }

        public void exitAnim()
        {

        }

        public override void BeginOfTurn()
        {
            isDamaged = false;
            isEnd = false;
            isPassBegin = true;

            Continue = false;
            GameManager.PushContinue = false;

            if (sozai[4] > 0)
            {
                sozai[4]--;
            }



            // At one round left, the wait particle stops. startParticle ensures this happens only
            // once per skill.
            if (sozai[4] == 1)
            {
                if (!startParticle)
                {
                    return;
                }
                startParticle = false;
                particle.Stop();
                Debug.Log("Wait Round: " + sozai[4]);
            }
        }
        public override void EndOfTurn()
        {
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
            Situation = PieceManager.PieceSituation.Moving;

            MoveToJunkie();
        }


        private void MoveToJunkie()
        {
            setFourSideGoalCosts();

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
            // Starting at NOT_FOUND_GOAL means that value is returned when every side is blocked
            // or leads to no junkie.
            int min = NOT_FOUND_GOAL;
            foreach (KeyValuePair<Direct, int> pair in goalCosts)
            {
                if (min > pair.Value)
                {
                    min = pair.Value;
                }
            }
            return min;
        }


        private IEnumerator move()
        {
            // No junkie is reachable, so the piece stays and returns to Ready at once.
            if (minCost == NOT_FOUND_GOAL)
            {
                Situation = PieceManager.PieceSituation.Ready;
                yield break;
            }

            Direct direct = Direct.UP;
            Vector3 nextPos = new Vector3();
            while (true)
            {
                // Draws random directions until one matches minCost, which breaks ties between
                // equally short sides at random. Since minCost is one of the four stored values, a
                // match exists.
                direct = PieceManager.RandEnum<Direct>();
                if (goalCosts[direct] == minCost)
                {
                    Debug.Log(direct + " に進む");
                    getDirectPosition(direct, ref nextPos);
                    PlaySound(0, 1);
                    PieceManager.gimSwapTime = 0.1f;
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    // The cell is checked again after the delay. If a gimmick now occupies it,
                    // MoveToJunkie recomputes the costs and starts a new move.
                    if (!PieceManager.isGimmick(nextPos, false))
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.3f);
                    }
                    else
                    {
                        MoveToJunkie();
                    }
                    EndSwapAnimation(0.5f);
                    Container.runCortian(WaitforCheck);
                    break;
                }
            }
        }
        IEnumerator WaitforCheck()
        {
            // Half a second after the step, the piece becomes Ready. If any of the four neighbours
            // of its new cell is a junkie, the game is lost.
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
                case Direct.UP:
                    nextPos = (LastPos + Vector3.up);
                    break;
                case Direct.RIGHT:
                    nextPos = (LastPos + Vector3.right);
                    break;
                case Direct.DOWN:
                    nextPos = (LastPos + Vector3.down);
                    break;
                case Direct.LEFT:
                    nextPos = (LastPos + Vector3.left);
                    break;
                default:
                    direct = Direct.UP;
                    nextPos = LastPos + Vector3.up;
                    break;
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
        /// Returns NOT_FOUND_GOAL for a cell off the board or holding a gimmick. Otherwise it
        /// returns the search cost of the first cell found next to a junkie, plus one. E.g. a
        /// neighbour that already touches a junkie costs 1, and one a further step away costs 2.
        /// </summary>
        private int getGoalCost(Vector3 startPos)
        {
            if (!PieceManager.checkArea(startPos) || PieceManager.isGimmick(startPos, false))
            {
                return NOT_FOUND_GOAL;
            }

            initSearch(startPos);

            while (postQue.Count != 0)
            {
                Vector3 nowPos = postQue.Dequeue();
                if (isJunkieAround(nowPos))
                {
                    // Breadth-first order means the first dequeued cell next to a junkie has the
                    // smallest cost.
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

            if (isJunkiy(x, y + 1) ||
                isJunkiy(x + 1, y) ||
                isJunkiy(x, y - 1) ||
                isJunkiy(x - 1, y))
            {
                return true;
            }
            return false;
        }


        private void setNextSearch(Vector3 nowPos, Vector3 direction)
        {
            Vector3 nextPos = (nowPos + direction);

            // A neighbour is queued only if it is on the board, free of gimmicks, and either
            // unvisited or reachable more cheaply, so a cell's cost can only fall.
            if (PieceManager.checkArea(nextPos)
                && !PieceManager.isGimmick(nextPos, false)
                && isNeedSearch(nowPos, direction))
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
            costOfWay[((int)pos.x) * Grid.Width + ((int)pos.y)] = cost;
        }

        private int getWayCost(Vector3 pos)
        {
            return costOfWay[((int)pos.x) * Grid.Width + ((int)pos.y)];
        }




        private bool isJunkiy(int x, int y)
        {

            // The bounds check comes first so the PieceMap index stays inside the array.
            if (PieceManager.checkArea(x, y))
            {
                Piece gim = PieceManager.PieceMap[x * Witdh + y];

                if (gim && gim.state == PieceManager.PieceState.junkie)
                {
                    return true;
                }
            }
            return false;
        }




        private void WaitDie()
        {
            PlaySound(0, 0);

            // The wait particle is stopped only if it is still running; then the second particle
            // is spawned and the piece is removed.
            if (startParticle)
            {
                particle.Stop();
            }
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5);
            tellDeath();
        }

        public override void Action()
        {
            if (Continue)
                return;

            // When GameManager raises PushContinue, the piece swaps back to startPosition over one
            // second.
            if (GameManager.PushContinue)
            {
                Continue = true;
                PieceManager.SwapGimmickPiece(Container, Position, startPosition, 1);
            }
        }
    }
}
