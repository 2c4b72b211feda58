/*
 * A friendly board character that, when hit, counts down its HP, plays its animation once and, on
 * the animation's 8003 event, turns one random filled cell in rows 0 to 6 into one of three other
 * piece kinds. Every damage entry point funnels into the private Damage. The attack flag stops
 * hits that land during an animation from starting another one until AnimCallFunc clears it. At
 * the end of each turn MakiMove steps it one cell onto a free neighbour. Situation is set to
 * Action or Moving while each runs, and goes back to Ready only if nothing changed it meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendImaoji : Gimmick
    {
        /// <summary>
        /// True from the first hit until the 8003 animation event; while set, hits still cost HP
        /// but start no new animation.
        /// </summary>
        private bool attack;
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5.0f, 0.1f);
        }
        
        /// <summary>
        /// Each damage overload below ignores its arguments and costs exactly one HP through the
        /// private Damage.
        /// </summary>
        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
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

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }
        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn()
        {
            // Movement runs as a coroutine on the container, so EndOfTurn returns before the step
            // finishes.
            Container.runCortian(MakiMove);
        }

        private void Damage()
        {
            // HP drops and the display updates on every hit, even while an attack is already
            // playing; only the animation is gated by attack.
            Hp--;
            PlaySound(0, 0);
            bossChild.Damage(Hp, false);
            if (attack)
            {
                return;
            }
            attack = true;
            // 今のままだと、ダメージ後に時間差で攻撃する。
            BossAnimation();
        }
        /// <summary>
        /// ランダムなピースを３種類のごみピースに変更する
        /// </summary>
        private void Skill0(int num)
        {
            // Counts every attempt, hits and misses alike, so the loop ends after at most 161
            // tries even if the picked cells stay empty.
            int cnt = 0;
            while (num > 0)
            {
                int x = Random.Range(0, Grid.Width);
                // Random.Range with ints excludes the upper bound, so y is 0 to 6 and rand below
                // is 0 to 2.
                int y = Random.Range(0, 7);
                // Cells are stored column by column: with a width of 9, x = 2 and y = 3 give index
                // 21.
                Piece pre = PieceManager.PieceMap[x * Grid.Width + y];
                if (pre)
                {
                    int rand = Random.Range(0, 3);
                    switch (rand)
                    {
                        // 赤ペットボトル
                        case 0:
                            pre.ChooseClass(new Vector2(x, y), PieceDataManager.GetPieceData(170), false, false);
                            break;
                        // 白ペットボトル
                        case 1:
                            pre.ChooseClass(new Vector2(x, y), PieceDataManager.GetPieceData(169), false, false);
                            break;
                        // 空き缶
                        case 2:
                            pre.ChooseClass(new Vector2(x, y), PieceDataManager.GetPieceData(166), false, false);
                            break;
                    }
                    
                    PieceManager.action.InstantiateParticle(new Vector2(x, y), 9, -5f, null);
                    // Only a filled cell counts toward num; an empty one is retried with new
                    // coordinates.
                    num--;
                }

                cnt++;
                if (cnt > 160)
                {
                    break;
                }
            }

        }
        /// <summary>
        /// 移動アニメーション
        /// </summary>
        IEnumerator MakiMove()
        {
            // Takes one step: the loop ends only after a successful swap or when no free neighbour
            // is found.
            Situation = PieceManager.PieceSituation.Moving;
            int i = 0;
            while (i < 1)
            {
                // The nil vector means no candidate, which ends the move without stepping.
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    var gim = PieceManager.PieceMap[(int) nextPos.x * Grid.Width + (int) nextPos.y];
                    // The target may be empty or hold a piece whose drop flag is set; anything
                    // else sends the loop back to ask for another position.
                    if (!gim || (gim && gim.drop))
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    }
                    else
                    {
                        continue;
                    }
                    
                    i++;
                    // Waits slightly longer than the 0.4 s swap, so the step finishes before
                    // Situation is reset.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Only Moving is put back to Ready, so a state set elsewhere during the move survives.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation()
        {
            // Action marks the piece busy until AnimCallFunc receives event 8003.
            Situation = PieceManager.PieceSituation.Action;
            PlaySound(0, 1);
            bossChild.ChildTrigger();
        }
        /// <summary>
        /// 実際ダメージ処理
        /// </summary>
        /// <param name="param"></param>
        public override void AnimCallFunc(int param)
        {
            // 8003 is the animation event that applies the effect; other values do nothing.
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 81, -40f, null);
                Skill0(1);
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
                // Clearing attack here lets the next hit start a new animation.
                attack = false;
            }
        }
        
    }
}
