/*
 * Roaming gimmick that takes one step toward the nearest cell beside a donut mark at the end of
 * each turn in which it is neither frozen nor damaged. On arriving beside a mark it eats, sets
 * MoveCount to -2 and respawns at its starting cell. Paths come from a breadth-first search run
 * from each of its four neighbours, with distances recorded in costOfWay; the step goes to a
 * lowest-cost neighbour, with ties chosen at random. Any non-selnorio damage destroys it, a skill
 * delete respawns it, SkillWait freezes it for a number of turns, and a continue push sends it
 * back to its origin.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DonutEater : Gimmick
    {
        /// <summary>
        /// Set by damage so this turn's EndOfTurn does not move a dying eater; cleared in each
        /// BeginOfTurn.
        /// </summary>
        private bool isDamaged = false;
        /// <summary>
        /// EndOfTurn only moves after BeginOfTurn has run, and isEnd limits it to one move per
        /// turn.
        /// </summary>
        private bool doesPassBegin = false;
        /// <summary>
        /// Guards the eating sequence so it starts only once.
        /// </summary>
        private bool isDeath = false;
        private bool die = false;
        private Vector3 originPos;
        /// <summary>
        /// Search queue, cleared and reseeded by initSearch for every neighbour searched.
        /// </summary>
        private Queue<Vector3> postQue = new Queue<Vector3>();
        private bool Continue = false;
        private bool startParticle = false;
        private bool isEnd = false;
        /// <summary>
        /// NO_SEARCH marks unvisited cells. NOT_FOUND_GOAL is a cost larger than any real path and
        /// means no mark is reachable.
        /// </summary>
        private const int NO_SEARCH = -1;
        private const int NOT_FOUND_GOAL = 9999;
        /// <summary>
        /// Holds one distance per grid cell, using the same x * Grid.Width + y indexing as PieceMap
        /// lookups.
        /// </summary>
        private int[] costOfWay = new int[Grid.Width * Grid.Height];
        private Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();
        private int minCost;

        private enum Direct
        {
            UP,
            RIGHT,
            DOWN,
            LEFT
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.isDeath = false;
            this.die = false;
            this.originPos = pos;
            this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(AnimatorType.DONUTEATER);
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[1]);
            var obj = PieceManager.action.InstantiateParticle(pos, this.Pa[0], -1, this.Animator.transform);
            if (obj)
            {
                this.particle = obj.GetComponent<ParticleSystem>();
            }
        }

        public override void SkillWait(int round)
        {
            // The count is one higher because BeginOfTurn decrements before EndOfTurn checks. For
            // round 2 this gives 3; the next two turns bring it to 2 and then 1 without moving,
            // and on the third turn it reaches 0 and the eater moves again.
            this.sozai[4] = round + 1;
            Debug.Log("スキルWait");
            this.PlaySound(0, 2);
            this.startParticle = true;
            if (this.particle)
            {
                this.particle.Play();
            }
        }

        public override void SkillDelete()
        {
            Debug.Log("デリート");
            this.WaitDie();
        }

        // パワーゲージによるダメージ
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Debug.Log("パワーダメージ");
            this.damageAction();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            // A hit from a selnorio piece makes the eater take a step instead of taking damage.
            if (gim != null && gim.State == PieceManager.PieceState.selnorio)
            {
                this.moveToDonutsMark();
            }
            else
            {
                this.damageAction();
            }
        }

        private void damageAction()
        {
            this.isDamaged = true;
            this.PlaySound(0, 0);
            this.Container.ScaleAndDestroy();
            this.Situation = PieceManager.PieceSituation.Moving;
        }

        private void tellDeath()
        {
        }

        public override void BeginOfTurn()
        {
            this.doesPassBegin = true;
            this.isDamaged = false;
            this.isEnd = false;
            this.Continue = false;
            GameManager.PushContinue = false;
            if (this.sozai[4] > 0)
            {
                this.sozai[4]--;
            }

            // The wait particle stops when the counter reaches 1, the last frozen turn.
            if (this.sozai[4] == 1)
            {
                if (!this.startParticle)
                {
                    return;
                }

                this.startParticle = false;
                this.particle.Stop();
                Debug.Log("Wait Round: " + this.sozai[4]);
            }
        }

        public override void EndOfTurn()
        {
            if (this.sozai[4] > 0)
            {
                return;
            }

            if (this.isEnd || !this.doesPassBegin)
            {
                return;
            }

            this.doesPassBegin = false;
            this.isEnd = true;
            // A damaged eater still uses up its turn but does not move.
            if (this.isDamaged)
            {
                return;
            }

            // Marked Moving before the step; move only resets it to Ready when no goal exists or
            // after eating.
            this.Situation = PieceManager.PieceSituation.Moving;
            this.moveToDonutsMark();
        }

        private void moveToDonutsMark()
        {
            this.setFourSideGoalCosts();
            this.minCost = this.getMinCost();
            this.Container.runCortian(this.move);
        }

        private void setFourSideGoalCosts()
        {
            this.goalCosts[Direct.UP] = this.getGoalCost(this.LastPos + Vector3.up);
            this.goalCosts[Direct.RIGHT] = this.getGoalCost(this.LastPos + Vector3.right);
            this.goalCosts[Direct.DOWN] = this.getGoalCost(this.LastPos + Vector3.down);
            this.goalCosts[Direct.LEFT] = this.getGoalCost(this.LastPos + Vector3.left);
        }

        private int getMinCost()
        {
            // Starting at NOT_FOUND_GOAL means four unreachable neighbours leave the result at
            // 9999.
            var ans = NOT_FOUND_GOAL;
            foreach (var curCost in this.goalCosts)
            {
                if (ans > curCost.Value)
                {
                    ans = curCost.Value;
                }
            }

            return ans;
        }

        private IEnumerator move()
        {
            if (this.minCost == NOT_FOUND_GOAL)
            {
                // With no reachable mark, the eater stays put and hands control back.
                this.Situation = PieceManager.PieceSituation.Ready;
                yield break;
            }

            var direct = Direct.UP;
            var nextPos = default(Vector3);
            while (true)
            {
                // Retrying random directions until one has the minimum cost always ends, since
                // minCost was taken from these four values; this also breaks ties at random.
                direct = PieceManager.RandEnum<Direct>();
                if (this.goalCosts[direct] == this.minCost)
                {
                    this.getDirectPosition(direct, ref nextPos);

                    // ギミック
                    PieceManager.gimSwapTime = 0.1f;
                    // The board can change during the wait, so the target cell is checked again
                    // afterwards.
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    if (!PieceManager.isGimmick(nextPos))
                    {
                        PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.3f);
                    }
                    else
                    {
                        // The cell has become a gimmick, so costs are recomputed and a fresh move
                        // coroutine is started.
                        this.moveToDonutsMark();
                        break;
                    }

                    this.EndSwapAnimation(0.5f);
                    // WaitforCheck looks for a mark beside the new cell once the swap has had time
                    // to play.
                    this.Container.runCortian(this.WaitforCheck);
                    break;
                }
            }
        }

        private IEnumerator WaitforCheck()
        {
            yield return new WaitForSeconds(0.3f);
            if (this.isDonutMarkAround(this.LastPos) && !this.isDeath)
            {
                this.Animator.SetTrigger("eat");
                PieceManager.action.InstantiateParticle(this.Position, this.Pa[2]);
                this.PlaySound(0, 1);
                this.isDeath = true;
                GameManager.action.MoveCount = -2;
                // Allows one second for the eat animation before the respawn particle, the drop
                // and the rebirth.
                yield return new WaitForSeconds(1);
                PieceManager.action.InstantiateParticle(this.Position, this.Pa[3]);
                this.Situation = PieceManager.PieceSituation.Ready;
                PieceManager.action.DropPiece(0.38f);
                this.Reborn();
            }
        }

        private void getDirectPosition(Direct direct, ref Vector3 nextPos)
        {
            switch (direct)
            {
                case Direct.UP:
                    nextPos = this.LastPos + Vector3.up;
                    break;
                case Direct.RIGHT:
                    nextPos = this.LastPos + Vector3.right;
                    break;
                case Direct.DOWN:
                    nextPos = this.LastPos + Vector3.down;
                    break;
                case Direct.LEFT:
                    nextPos = this.LastPos + Vector3.left;
                    break;
                default:
                    direct = Direct.UP;
                    nextPos = this.LastPos + Vector3.up;
                    break;
            }
        }

        private void initSearch(Vector3 startPos)
        {
            this.postQue.Clear();
            this.postQue.Enqueue(startPos);

            for (var i = 0; i < this.costOfWay.Length; ++i)
            {
                this.costOfWay[i] = NO_SEARCH;
            }

            this.setWayCost(startPos, 0);
        }

        private int getGoalCost(Vector3 startPos)
        {
            // A neighbour outside the board or holding a gimmick cannot be entered.
            if (!PieceManager.checkArea(startPos) || PieceManager.isGimmick(startPos))
            {
                return NOT_FOUND_GOAL;
            }

            this.initSearch(startPos);

            while (this.postQue.Count != 0)
            {
                var nowPos = this.postQue.Dequeue();

                // Breadth-first order dequeues cells by distance, so the first cell beside a mark
                // is the nearest. Its distance plus the step into the start cell is the cost; for
                // example, a neighbour that already touches a mark returns 0 + 1 = 1.
                if (this.isDonutMarkAround(nowPos))
                {
                    return this.getWayCost(nowPos) + 1;
                }

                this.setNextSearch(nowPos, Vector2.up);
                this.setNextSearch(nowPos, Vector2.right);
                this.setNextSearch(nowPos, Vector2.down);
                this.setNextSearch(nowPos, Vector2.left);
            }

            return NOT_FOUND_GOAL;
        }

        private bool isDonutMarkAround(Vector3 pos)
        {
            var x = (int)pos.x;
            var y = (int)pos.y;

            if (this.isDonutMark(x, y + 1) || this.isDonutMark(x + 1, y) ||
                this.isDonutMark(x, y - 1) || this.isDonutMark(x - 1, y))
            {
                return true;
            }

            return false;
        }

        private void setNextSearch(Vector3 nowPos, Vector3 direction)
        {
            var nextPos = nowPos + direction;
            // Only in-board, non-gimmick cells are expanded, so gimmicks act as walls.
            if (PieceManager.checkArea(nextPos) &&
                !PieceManager.isGimmick(nextPos) && this.isNeedSearch(nowPos, direction))
            {
                this.postQue.Enqueue(nextPos);
                this.setWayCost(nextPos, this.getWayCost(nowPos) + 1);
            }
        }

        private bool isNeedSearch(Vector3 pos, Vector3 direct)
        {
            var nextPos = pos + direct;
            if (this.getWayCost(nextPos) == NO_SEARCH ||
                this.getWayCost(nextPos) > this.getWayCost(pos) + 1)
            {
                return true;
            }

            return false;
        }

        private void setWayCost(Vector3 pos, int cost)
        {
            this.costOfWay[(int)pos.x * Grid.Width + (int)pos.y] = cost;
        }

        private int getWayCost(Vector3 pos)
        {
            return this.costOfWay[(int)pos.x * Grid.Width + (int)pos.y];
        }

        private bool isDonutMark(int x, int y)
        {
            return PieceManager.isGimmickType(x, y, PieceManager.PieceState.donutMark);
        }

        // ドーナツイーターリスポーン処理
        private void WaitDie()
        {
            this.PlaySound(0, 0);
            if (this.startParticle)
            {
                this.particle.Stop();
            }

            PieceManager.action.InstantiateParticle(this.Position, this.Pa[3]);
            this.Reborn();
        }

        // ドーナツイーターリスポーン
        private void Reborn()
        {
            // The piece at the origin cell is given piece data 96 before this container is
            // deleted.
            var piece = PieceManager.PieceMap[(int)this.originPos.x * Witdh + (int)this.originPos.y];
            if (piece)
            {
                piece.ChooseClass(this.originPos, PieceDataManager.GetPieceData(96));
            }

            this.Container.Delete();
        }

        /// <summary>
        /// Unity calls Update every frame. The Continue flag makes the return to origin happen once
        /// per continue push, and BeginOfTurn clears both flags.
        /// </summary>
        private void Update()
        {
            if (this.Continue)
            {
                return;
            }

            if (GameManager.PushContinue)
            {
                this.Continue = true;
                PieceManager.SwapGimmickPiece(this.Container, this.Position, this.originPos, 0.5f);
            }
        }
    }
}
