/*
 * A boss gimmick whose health bar is driven through bossChild. Every damage path lowers Hp by one
 * and updates the bar. When no skill wait is pending, an Hp that lands on a multiple of 10 arms
 * Sleep. At the end of a turn it either counts down a skill wait stored in sozai[4] or moves one
 * step in a coroutine and then triggers the boss animation. The 8003 callback then turns a random
 * board piece into a yui piece and, if Sleep is armed, puts every yui piece to sleep.
 */
using GameScene.Manager;
using UnityEngine;
using GameScene.Utility;
using System.Collections;

namespace GameScene.Object
{
    public class Kirishima : Gimmick
    {
        /// <summary>
        /// Loop flag for KirishimaChange; it becomes true once a piece has been converted.
        /// </summary>
        bool change;
        /// <summary>
        /// Set by Damage and cleared by BeginOfTurn; it is read only in the animation callback.
        /// </summary>
        private bool Sleep;

        /// <summary>
        /// Marks the container as a boss, preloads particles 9 and 56, and starts the bossChild
        /// health bar at the current Hp.
        /// </summary>
        [SerializeField]
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f);
        }

        /// <summary>
        /// While sozai[4] is positive, EndOfTurn counts it down instead of moving, and Damage
        /// returns before the idle reset and the Sleep check.
        /// </summary>
        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Debug.Log("スキルWait");

            bossChild.SkillWait(2);
        }


        public override void SkillDamage()
        {
            Damage();
        }

        /// <summary>
        /// The +1 offsets the decrement inside Damage, so the net loss is num: with Hp 20 and num
        /// 3, Hp becomes 18 and then 17.
        /// </summary>
        public override void SkillDamage(int num)
        {
            Hp = Hp - num + 1;
            Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {
            Sleep = false;
        }

        /// <summary>
        /// On the turn the countdown reaches zero, only the idle pose is restored and no move is
        /// started; movement resumes on a later turn.
        /// </summary>
        public override void EndOfTurn()
        {

            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0)
                    sozai[4] = 0;
                if (sozai[4] == 0)
                    DamageIdleReturn();
            }
            else
            {
                Container.runCortian(MakiMove);
            }
        }

        /// <summary>
        /// The first call that brings Hp to zero or below sets dead and deletes the gimmick with
        /// particle 56; later calls return at the dead check. The tail still runs after a kill.
        /// With a skill wait pending it returns; otherwise it resets the idle pose and arms Sleep
        /// when Hp is divisible by 10.
        /// </summary>
        private void Damage()
        {
            Hp -= 1;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);

            bossChild.Damage(Hp);
            Debug.Log("Kirishima Hp" + Hp);

            if (Hp <= 0)
            {
                if (dead)
                    return;
                dead = true;
                bossChild.SetHp(Hp, 5, 0.1f);
                GimDelete(Id, true, 56);
            }

            if (sozai[4] > 0)
                return;
            else
                DamageIdleReturn();
            if (Hp % 10 == 0)
            {
                Sleep = true;
            }
        }

        /// <summary>
        /// Marks the gimmick Moving and tries one step to a random neighbouring cell with no
        /// gimmick. If the target holds a gimmick that is not dropping, i steps back so the loop
        /// picks again. If there is no free cell, the loop ends. The 0.42 s wait covers the 0.4 s
        /// swap. Afterwards it fires the boss animation and returns to Ready only if Situation is
        /// still Moving.
        /// </summary>
        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            for (int i = 0; i < 1; i++)
            {
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    if (!gim || (gim && gim.drop))
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else
                    {
                        i--;
                        continue;
                    }

                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            BossAnimation();

            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        /// <summary>
        /// Samples cells with x in [0, Grid.Width) and y in [0, 7). It looks for a Ready, non-yui
        /// piece whose four orthogonal neighbours are off the board, empty or not yui. That piece
        /// becomes a normal yui piece with no power, and Pa[0] plays on it. cnt caps the search at
        /// 161 attempts, after which nothing changes.
        /// </summary>
        private void KirishimaChange()
        {
            change = false;
            int x = 0, y = 0;
            int w = Grid.Width, h = Grid.Height;
            int cnt = 0;
            while (!change)
            {
                x = Random.Range(0, w);
                y = Random.Range(0, 7);
                if (PieceManager.isPiece(x, y))
                {
                    Piece p = PieceManager.PieceMap[x * w + y];
                    if (p.Type != PieceManager.PieceType.yui && p.situation == PieceManager.PieceSituation.Ready)
                    {
                        // Each neighbour test checks the bounds first, so an off-board neighbour
                        // counts as acceptable.
                        if (x + 1 >= w || !PieceManager.PieceMap[(x + 1) * w + y] || (PieceManager.PieceMap[(x + 1) * w + y] && x + 1 < w &&
                           PieceManager.PieceMap[(x + 1) * w + y].Type != PieceManager.PieceType.yui))
                        {
                            if (x - 1 < 0 || !PieceManager.PieceMap[(x - 1) * w + y] || (PieceManager.PieceMap[(x - 1) * w + y] && x - 1 >= 0 &&
                               PieceManager.PieceMap[(x - 1) * w + y].Type != PieceManager.PieceType.yui))
                            {
                                if (y + 1 >= h || !PieceManager.PieceMap[x * w + (y + 1)] || (PieceManager.PieceMap[x * w + (y + 1)] && y + 1 < h &&
                                    PieceManager.PieceMap[x * w + (y + 1)].Type != PieceManager.PieceType.yui))
                                {
                                    if (y - 1 < 0 || !PieceManager.PieceMap[x * w + (y - 1)] || (PieceManager.PieceMap[x * w + (y - 1)] && y - 1 >= 0 &&
                                       PieceManager.PieceMap[x * w + (y - 1)].Type != PieceManager.PieceType.yui))
                                    {
                                        p.powerType = PieceManager.PowerType.none;
                                        p.ChangeState(PieceManager.PieceState.normal, PieceManager.PieceType.yui);
                                        PieceManager.action.InstantiateParticle(new Vector2(x, y), Pa[0], -5, null);
                                        change = true;
                                    }
                                }
                            }
                        }
                    }
                }

                cnt++;

                if (cnt > 160)
                    break;
            }
        }

        /// <summary>
        /// Scans slots 0 to 80 as a map nine cells wide and skips slots whose i % 9 is 7 or 8, the
        /// same row limit KirishimaChange uses. Every yui piece found is set to the sle state and
        /// has its power cleared.
        /// </summary>
        private void KirishimaSleep()
        {
            for (int i = 0; i < 81; i++)
            {
                if (i % 9 >= 7)
                    continue;

                Piece p = PieceManager.PieceMap[i];
                if (p != null && p.Type == PieceManager.PieceType.yui)
                {
                    p.powerType = PieceManager.PowerType.none;
                    p.ChangeState(PieceManager.PieceState.sle, p.type);
                }
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        /// <summary>
        /// Holds the gimmick in Action and asks SupportManager to wait before firing the boss child
        /// animation. AnimCallFunc later releases the Action state.
        /// </summary>
        private void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            SupportManager.support.WaitForContinue();
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {

            // Only param 8003 acts here: it converts a piece, optionally puts yui pieces to sleep,
            // plays the sound and releases Action back to Ready.
            if (param == 8003)
            {
                KirishimaChange();
                if (Sleep)
                    KirishimaSleep();
                PlaySound(0, 0);
                if (Situation == PieceManager.PieceSituation.Action)
                    Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }
}
