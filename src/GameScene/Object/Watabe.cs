/*
 * A boss piece that loses one Hp per hit and fires its attack animation at set Hp values. The
 * animation's 8003 callback converts one random ready usual piece into a piece type chosen by the
 * skill flags. The skill1, skill2 and skill3 flags are set in Damage and read in AnimCallFunc.
 * Each build method clears its own flag, and BeginOfTurn clears all three. A skill-wait counter,
 * set by SkillWait and lowered at the end of each turn, blocks the Hp-threshold attacks and the
 * end-of-turn walk while it is above zero. Otherwise the boss takes two random steps each turn.
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace GameScene.Object
{
    public class Watabe : Gimmick
    {
        /// <summary>
        /// Each flag selects one build in AnimCallFunc. The Hp thresholds are disjoint, so one hit
        /// sets at most one flag. Several hits before the 8003 callback can leave more than one
        /// flag set, and every set flag then builds its piece.
        /// </summary>
        bool skill1;
        bool skill2;
        bool skill3;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            PieceManager.action.LoadParticle(56);
            PieceManager.action.LoadParticle(59);
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f, false);
        }

        public override void SkillWait(int round)
        {
            // Number of turns to wait; EndOfTurn counts it down.
            sozai[SozaiType.skill] = round;
            Debug.Log("スキルWait");
            bossChild.SkillWait(2);
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            // Pre-adjusts Hp so that Damage's own decrement of one makes the total loss equal to
            // num. For example, Hp 20 with num 3 becomes 18 here and 17 after Damage.
            Hp = Hp - num + 1;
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
            skill1 = false;
            skill2 = false;
            skill3 = false;
        }

        public override void EndOfTurn()
        {
            // While waiting, the turn is spent counting down instead of moving. A counter of 2
            // becomes 1 and returns. A counter of 1 becomes 0, and the display is then returned to
            // idle.
            if (sozai[(int)Sozai.skill] > 0)
            {
                sozai[SozaiType.skill]--;
                if (sozai[SozaiType.skill] < 0)
                {
                    sozai[SozaiType.skill] = 0;
                }

                if (sozai[SozaiType.skill] != 0) return;
                DamageIdleReturn();
                return;
            }
            Container.runCortian(MakiMove);
        }

        void Damage()
        {
            Hp -= 1;
            Debug.Log("Watabe Hp" + Hp);
            bossChild.Damage(Hp, true);
            // At zero or below the boss is removed only once. The dead flag stops later hits from
            // deleting it again.
            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                bossChild.SetHp(Hp, 5, 0.1f, false);
                GimDelete(Id, true, 56);
                return;
            }

            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);

            // While the skill-wait counter is positive, hits still cost Hp but trigger no attack.
            if (sozai[(int)Sozai.skill] > 0) return;
            DamageIdleReturn();

            // Example: dropping from 16 to 15 sets skill2 only. 25, 20, 13 and 10 set skill1, and
            // 18, 8 and 4 set skill3. Any other Hp triggers nothing.
            if (Hp == 25 || Hp == 20 || Hp == 13 || Hp == 10)
            {
                skill1 = true;
            }
            if (Hp == 15)
            {
                skill2 = true;
            }
            if (Hp == 4 || Hp == 8 || Hp == 18)
            {
                skill3 = true;
            }

            if (skill1 || skill2 || skill3)
            {
                // Runs as a coroutine so Action is set at once while the child trigger fires 0.3
                // seconds later.
                Container.runCortian(BossAnimation);
            }
        }


        void BuildChimney()
        {
            skill1 = false;
            Debug.Log("Watabe Chimney");
            // Walks the indices returned by RandomManager.GetRandom. The first ready usual piece
            // found is converted and the method returns; if none qualifies, nothing changes.
            int[] numbers = RandomManager.GetRandom(Grid.Width * Grid.Height);
            for (int i = 0; i < numbers.Length; i++)
            {
                // Indices whose remainder modulo 9 is above 6 are passed over. For example, index
                // 16 gives 7 and is skipped, while index 15 gives 6 and is kept.
                int gridNum = numbers[i] % 9;
                if (gridNum > 6) continue;
                Piece freeSpace = PieceManager.PieceMap[numbers[i]];
                if (freeSpace && freeSpace.situation == PieceManager.PieceSituation.Ready)
                {
                    if (freeSpace.pieceClass == PieceManager.PieceClass.UsualPiece)
                    {
                        PieceManager.action.InstantiateParticle(freeSpace.Position, 9, -5, null);
                        freeSpace.ChooseClass(Position, PieceDataManager.GetPieceData(104), false, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same selection as BuildChimney, but the chosen piece becomes piece data 101.
        /// </summary>
        void BuildBell()
        {
            skill2 = false;
            Debug.Log("Watabe Bell");
            int[] numbers = RandomManager.GetRandom(Grid.Width * Grid.Height);
            for (int i = 0; i < numbers.Length; i++)
            {
                int gridNum = numbers[i] % 9;
                if (gridNum > 6) continue;
                Piece freeSpace = PieceManager.PieceMap[numbers[i]];
                if (freeSpace && freeSpace.situation == PieceManager.PieceSituation.Ready)
                {
                    if (freeSpace.pieceClass == PieceManager.PieceClass.UsualPiece)
                    {
                        PieceManager.action.InstantiateParticle(freeSpace.Position, 9, -5, null);
                        freeSpace.ChooseClass(Position, PieceDataManager.GetPieceData(101), false, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same selection as BuildChimney, but the chosen piece becomes piece data 108.
        /// </summary>
        void BuildSloth()
        {
            skill3 = false;
            Debug.Log("Watabe Sloth");
            int count = 0;
            int[] numbers = RandomManager.GetRandom(Grid.Width * Grid.Height);
            for (int i = 0; i < numbers.Length; i++)
            {
                int gridNum = numbers[i] % 9;
                if (gridNum > 6) continue;
                Piece freeSpace = PieceManager.PieceMap[numbers[i]];
                if (freeSpace && freeSpace.situation == PieceManager.PieceSituation.Ready)
                {
                    if (freeSpace.pieceClass == PieceManager.PieceClass.UsualPiece)
                    {
                        PieceManager.action.InstantiateParticle(freeSpace.Position, 9, -5, null);
                        freeSpace.ChooseClass(Position, PieceDataManager.GetPieceData(108), false, false);
                        return;
                    }
                }
            }
        }

        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            // Two successful steps per turn. A blocked neighbour causes a retry, and having no
            // free neighbour ends the walk early.
            for (int q = 0; q < 2;)
            {
                var nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    if (!gim || (gim && gim.drop))
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else continue;
                    q++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;
        }
        void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private IEnumerator BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            yield return new WaitForSeconds(0.3f);
            Debug.LogError("watabe on");
            bossChild.ChildTrigger();
        }
        /// <summary>
        /// The 8003 callback runs every build whose flag is set, then plays the sound. It returns
        /// Action to Ready only if nothing else changed the state.
        /// </summary>
        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                if (skill1)
                {
                    BuildChimney();
                }
                if (skill2)
                {
                    BuildBell();
                }
                if (skill3)
                {
                    BuildSloth();
                }
                PlaySound(0, 0);
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }
}
