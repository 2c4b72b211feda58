/*
 * Runs a boss piece that loses one Hp per hit of any kind and mirrors its Hp to bossChild. After
 * each turn it walks up to four steps to random free neighbouring cells, unless a wait set by
 * SkillWait is still counting down in sozai[4]. Reaching or passing 15, 10 or 5 Hp sets asaDamage,
 * so the next walk starts BossAnimation. When AnimCallFunc then receives 8003, Skill0 removes
 * every ready ordinary piece and refills the board.
 */
using System.Collections;
using GameScene.Manager;
using System.Collections.Generic;
using GameScene.Utility;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class Asagiri : Gimmick
        {
            /// <summary>
            /// Set when Hp reaches a threshold and cleared by BeginOfTurn; AsagiriMove reads it
            /// once, after walking, to decide whether the board-clearing animation starts.
            /// </summary>
            bool asaDamage;

            //繝?ヵ繧ｩ繝ｫ繝育函謌先凾縺ｫ陬?ｮ茨ｼ取磁騾壹ｒ螟画峩
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
                Container.isBoss = true;
                bossChild.Init(this, true);
                bossChild.SetHp(Hp, 5f, 0.1f, false);
            }

            public override void SaveDataFukki()
            {
            }
            public override void SkillWait(int round)
            {
                // sozai[4] holds the remaining wait turns; while it is above zero, EndOfTurn skips
                // the walk and Damage neither restores the idle pose nor sets asaDamage.
                sozai[4] = round;
                Debug.Log(sozai[4]);
                Debug.Log("スキルWait");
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
                int before = Hp;
                // Adds one back because Damage subtracts one more, so the net loss is num: Hp 17
                // with num 3 becomes 15, then 14.
                Hp = Hp - num + 1;
                Damage();
                // Damage only catches exact landings on 15, 10 or 5; this catches jumps past them,
                // such as 17 to 14 crossing 15.
                if (sozai[4] <= 0 && ((before > 15 && Hp < 15) || (before > 10 && Hp < 10) || (before > 5 && Hp < 5)))
                {
                    asaDamage = true;
                }
            }
            public override void Damage(int matchX, int matchY)
            {
                Damage();
            }

            public override void BeginOfTurn()
            {
                asaDamage = false;
            }

            public override void EndOfTurn()
            {
                // With sozai[4] at 2, the first EndOfTurn drops it to 1 and returns; the second
                // reaches 0 and restores the idle pose; walking resumes on the turn after.
                if (sozai[4] > 0)
                {
                    sozai[4]--;
                    if (sozai[4] < 0) { sozai[4] = 0; }
                    if (sozai[4] != 0) return;
                    DamageIdleReturn();
                }
                else
                {
                    Container.runCortian(AsagiriMove);
                }
            }

            void Damage()
            {
                AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
                Hp -= 1;
                bossChild.Damage(Hp,true);
                Debug.Log("Asagiri Hp" + Hp);
                if (Hp <= 0)
                {
                    if (dead) return;
                    dead = true;
                    bossChild.SetHp(Hp, 5f, 0.1f, false);
                    GimDelete(Id, true,56);
                }
                if(sozai[4] >0) return;
                DamageIdleReturn();
                if (Hp == 15 || Hp == 10 || Hp == 5)
                {
                    asaDamage = true;
                }
            }

            void Skill0()
            {
                // Cells are numbered 0..80; the particle position splits i into i / 9 and i % 9,
                // so index 13 maps to (1, 4).
                for (int i = 0; i < 81; i++)
                {
                    Piece piece = PieceManager.PieceMap[i];
                    if (piece == null) continue;
                    if (piece.situation == PieceManager.PieceSituation.Ready
                        && piece.pieceClass == PieceManager.PieceClass.UsualPiece)
                    {
                        piece.Destory();
                        PieceManager.action.InstantiateParticle(new Vector2(i / 9, i % 9), Pa[0], -5f, null);
                    }
                }
                PieceManager.action.DropPiece(0.38f);
            }
            IEnumerator AsagiriMove()
            {
                Situation = PieceManager.PieceSituation.Moving;
                int i = 0;
                while (i < 4)
                {
                    Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos,true);
                    // nilVector3 means no free neighbour, which ends the walk early, so fewer than
                    // four steps can happen.
                    if (nextPos != PieceManager.nilVector3)
                    {
                        PieceManager.gimSwapTime = 0.1f;
                        yield return new WaitForSeconds(PieceManager.gimSwapTime);
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.3f, 0f);
                        i++;
                        // Waits slightly longer than the 0.3-second swap so the next step starts
                        // from the finished position.
                        yield return new WaitForSeconds(0.32f);
                    }
                    else break;
                }
                if (asaDamage) {Container.runCortian(BossAnimation);}
                // Only returns to Ready while still Moving, so a state changed meanwhile, such as
                // Action from BossAnimation, is left for AnimCallFunc to clear.
                if (Situation == PieceManager.PieceSituation.Moving)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }

            void DamageIdleReturn()
            {
                bossChild.Damage(Hp,false);
            }

            IEnumerator BossAnimation()
            {
                Situation = PieceManager.PieceSituation.Action;
                yield return new WaitForSeconds(0.2f);
                bossChild.ChildTrigger();
            }
            public override void AnimCallFunc(int param)
            {
                // 8003 is the animation event that fires the board clear; other values do nothing.
                if (param == 8003)
                {
                    PlaySound(0,0);
                    Skill0();
                    if (Situation == PieceManager.PieceSituation.Action)
                    {
                        Situation = PieceManager.PieceSituation.Ready;
                    }
                }
            }
        }

    }
}
