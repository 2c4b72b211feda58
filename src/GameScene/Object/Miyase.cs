/*
 * A boss gimmick that takes one Hp from every kind of hit, mirrors its Hp on bossChild and is
 * removed through GimDelete at zero. Each unfrozen EndOfTurn advances a round counter and runs
 * MiyaseMove, which walks the boss up to two random steps; every fifth such turn sets skill0. A
 * hit that leaves Hp at a multiple of five sets skill1. Either flag plays the boss animation, and
 * its hit-frame callback AnimCallFunc then turns one piece into magma (skill0) or puts up to four
 * pieces to sleep (skill1). BeginOfTurn clears both flags.
 */
using System.Collections;
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Miyase : Gimmick
    {
        private bool skill0;
        private bool skill1;
        private int round;
        private int randomY;
        private int randomX;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            PieceManager.action.LoadParticle(9);   //AirBomb
            PieceManager.action.LoadParticle(56);  //ThunderFire

            bossChild.Init(this, true);
            bossChild.SetHp(Hp);
    }

        public override void SkillWait(int round)
        {
            // While sozai[4] is above zero, EndOfTurn only counts it down, so the boss neither
            // moves nor advances round.
            sozai[4] = round;
            Debug.Log("スキルWait");

            // ボスをストップ状態表示にする
            bossChild.SkillWait(2);
        }

        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            // One is added back because Damage() takes one off, e.g. Hp 20 with num 3 becomes 18
            // and then 17.
            Hp = Hp - num + 1;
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
            skill0 = false;
            skill1 = false;

        }
        public override void EndOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4] -= 1;
                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }
                if (sozai[4] == 0)
                {
                    DamageIdleReturn();
                }
                return;
            }

            // round only advances on unfrozen turns; starting from 0, the fifth such turn reaches
            // 5, resets to 0 and arms skill0 for the animation at the end of MiyaseMove.
            round++;                                              // 1ターンごとに進む
            if (round >= 5)
            {                                                     // １ターン目から数えて、5で割り切れる
                round = 0;
                skill0 = true;
            }

            Container.runCortian(MiyaseMove);
        }

        private void Damage()
        {
            --Hp;
            Debug.Log("Miyase Hp" + Hp);
            bossChild.Damage(Hp, true);
            if (Hp <= 0)
            {
                // dead makes any further hit after reaching zero return here, so GimDelete runs
                // once.
                if (dead)
                {
                    return;
                }

                dead = true;
                bossChild.SetHp(Hp);
                GimDelete(Id, true, 56);
                return;
            }
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);

            // While frozen the boss keeps its stopped display, so both the idle return and the
            // skill1 check are skipped.
            if (sozai[4] > 0)
            {
                return;
            }
            DamageIdleReturn();

            // E.g. a hit taking Hp from 11 to 10 arms skill1 and starts the animation at once; a
            // hit from 10 to 9 does not.
            if (Hp % 5 == 0)
            {
                skill1 = true;
                BossAnimation();
            }
        }

        private IEnumerator MiyaseMove()
        {
            Situation = PieceManager.PieceSituation.Moving;

            int i = 0;
            // i counts only completed steps: a cell holding a non-drop piece is drawn again
            // without counting, and having no free neighbour ends the walk early.
            while (i < 2)
            {
                var nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
                
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];

                    if (!gim || (gim && gim.drop))
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f, 0f);
                    }
                    else
                    {
                        continue;
                    }
                    i++;
                    // Waits slightly longer than the 0.4 s swap, so the swap finishes before the
                    // next step is chosen.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
            // The skill0 animation starts only after the walk, from the boss's final cell.
            if (skill0)
            {
                BossAnimation();
            }
            yield break;

        }

        private void RandomMagma()
        {
            int[] random = RandomManager.GetRandom(Grid.Width * Grid.Height);
            for (int i = 0; i < random.Length; i++)
            {
                // Indices whose remainder by 9 is 7 or 8 are skipped, e.g. 15 (remainder 6) is
                // tried and 16 (remainder 7) is not. The first Ready usual piece found becomes
                // magma, so at most one piece changes per call.
                int fa = random[i] % 9;
                if (fa > 6)
                {
                    continue;
                }
                var p = PieceManager.PieceMap[random[i]];
                if (p && p.pieceClass == PieceManager.PieceClass.UsualPiece &&p.situation == PieceManager.PieceSituation.Ready)
                {
                    p.ChooseClass(p.Position, PieceDataManager.GetPieceData((int)PieceSpecial.magma));
                    PieceManager.action.InstantiateParticle(p.Position, 9, -5f); // AirBomb
                    break;
                }
            }
        }

        private void RandomSleepPiece()
        {
            int[] random = RandomManager.GetRandom(Grid.Width * Grid.Height);
            for (int i = 0; i < random.Length; i++)
            {
                int fa = random[i] % 9;
                if (fa > 6)
                {
                    continue;
                }
                Piece p = PieceManager.PieceMap[random[i]];
                // Uses the same index filter as RandomMagma; the first piece in normal state is
                // put to sleep, keeping its type.
                if (p && p.State == PieceManager.PieceState.normal)
                {
                    PieceManager.action.InstantiateParticle(p.Position, 9, -5f); // AirBomb
                    p.ChangeState(PieceManager.PieceState.sle, p.type, 1);
                    break;
                }
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            // 8003 is the hit-frame animation event, so the skills take effect here and not when
            // the animation is triggered; the boss returns to Ready only if BossAnimation's Action
            // state is still set.
            if (param == 8003)                  //Hit Frame
            {
                if (skill0)
                {
                    RandomMagma();
                }
                if (skill1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        RandomSleepPiece();
                    }
                }
                PlaySound();
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
