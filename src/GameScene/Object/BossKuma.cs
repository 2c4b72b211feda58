/*
 * Runs a bear boss whose HP and animation go through bossChild. Damage sets isDamage. The first
 * drop to HP 10 or below and the first drop to HP 5 or below each flag a bee-comb spawn in
 * sozai[3], with sozai[0] and sozai[1] recording that each threshold has fired. At the end of an
 * unstunned turn, WaitAndSkill waits 0.2 s, runs Angry if the boss was hit, spawns any pending
 * comb, then calls StartPieceMove(2, 0.35f). SkillWait stuns the boss for sozai[4] rounds and
 * greys the renderer, and the colour is restored when the countdown reaches zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using DG.Tweening;
namespace GameScene.Object
{


    /// <summary>
    /// たまごくまボス
    /// </summary>
    public class BossKuma : Gimmick
    {
        


        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            bossChild.Init(this,true);
            bossChild.SetHp(Hp, 5f, 0.1f);
        }

        public override void SaveDataFukki()
        {
        }

        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Debug.Log(sozai[4]);
            //気絶可愛いな
            Render.color = new Color(0.5f, 0.5f, 0.5f);
            bossChild.SkillWait(2);
        }


        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }
        public override void SkillDamage()
        {
            Damage();
        }
        public override void SkillDamage(int num)
        {
            Hp = Hp - num + 1;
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
            if (sozai[4] > 0)
            {
                sozai[4]--;

                if(sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if(sozai[4] != 0)
                {
                    return;
                }else
                {
                    //気絶可愛いな
                    Render.color = new Color(1f, 1f, 1f);
                    DamageIdleReturn();
                }
            }
            else
            {
                PlaySound(2, 1);
                 Container.runCortian(WaitAndSkill);
            }

        }

        IEnumerator WaitAndSkill()
        {
            yield return new WaitForSeconds(0.2f);
            // isDamage is cleared here, so only hits taken since the last end of turn trigger
            // Angry.
            if (isDamage)
            {
                isDamage = false;
                // Angry passes LastPos and the state Tg[0] to Get2NearPieceAndChange, with
                // particle Pa[1].
                Angry();
            }

          

            // At most one comb is spawned per turn, even if both thresholds were crossed by a
            // single hit.
            if (sozai[3] == 1)
            {
                sozai[3] = 0;
                GenerateBeeComb();
            }

            StartPieceMove(2, 0.35f);

        }


        void Damage()
        {
            Hp -= 1;
            isDamage = true;

            bossChild.Damage(Hp,true);

            
            // From Hp 11 a hit to 10 sets both flags. A later hit to 9 sets nothing, because
            // sozai[0] is already 1.
            if(Hp <= 10 && sozai[0] != 1)
            {
                sozai[0] = 1;
                sozai[3] = 1;
            }
            if (Hp <= 5 && sozai[1] != 1)
            {
                sozai[1] = 1;
                sozai[3] = 1;
            }
            if (Hp <= 0)
            {

                if (dead) { return; }
                dead = true;
                PlaySound(1, 3);
                GimDelete(Id,false,Pa[2]);
            }
            else
            {
                PlaySound(0, 0);
                PieceManager.action.InstantiateParticle(Position, Pa[0], -5f);
                // A stunned boss keeps its stunned display, and EndOfTurn returns it to idle
                // later.
                if (sozai[4] > 0)
                {
                    return;
                }
                else
                {
                    DamageIdleReturn();
                }
            }
        }
        /// <summary>
        /// idleに戻す
        /// </summary>
        void DamageIdleReturn()
        {
            bossChild.Damage(Hp,false);
        }

        void Angry()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5f);
            PieceManager.action.Get2NearPieceAndChange(LastPos, (PieceManager.PieceState)Tg[0]);
        }

        void GenerateBeeComb()
        {
            // Turns one normal piece into data Tg[1].
            PieceManager.action.ChangePiecebyId(PieceManager.PieceState.normal, Tg[1], 1);
        }


    }
}
