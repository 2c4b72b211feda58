/*
 * A boss gimmick that summons cube pieces around itself. Each hit lowers Hp by one. When no skill
 * wait is pending, landing on a multiple of 5, or on 3 or 7, sets IsDamage; 3 and 7 also set
 * cube1. At end of turn without a pending skill wait, a set IsDamage plays the boss animation. Its
 * 8003 callback fills the surrounding cells with cube_1 when cube1 is set, or cube_2 otherwise.
 * BeginOfTurn clears both flags, so only damage from the current turn counts.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Kyosuke : Gimmick
    {
        bool IsDamage;
        /// <summary>
        /// Chooses cube_1 over cube_2 in CubeCreation.
        /// </summary>
        bool cube1;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f);
        }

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

        public override void SkillDamage(int num)
        {
            // The +1 offsets Damage's own decrement, so the net loss is num: Hp 12 with num 4
            // becomes 9 and then 8.
            Hp = Hp - num + 1;
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {
            IsDamage = false;
            cube1 = false;
        }

        /// <summary>
        /// IsDamage is cleared after the trigger, so the animation plays once per armed turn.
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
                if (IsDamage)
                {
                    BossAnimation();
                    IsDamage = false;
                }
            }
        }

        /// <summary>
        /// Traced: Hp 10 to 9 sets nothing, Hp 8 to 7 sets IsDamage and cube1, and Hp 6 to 5 sets
        /// IsDamage only. A kill does not return early; the tail still runs unless a skill wait is
        /// pending.
        /// </summary>
        private void Damage()
        {
            Hp -= 1;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);
            bossChild.Damage(Hp);
            Debug.Log("Kyousuke Hp" + Hp);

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
            if (Hp % 5 == 0 || Hp == 3 || Hp == 7)
            {
                IsDamage = true;
                if (Hp == 3 || Hp == 7)
                {
                    cube1 = true;
                }
            }
        }

        /// <summary>
        /// For i and j in [-1, 1], i * j is always -1, 0 or 1, so the first test always passes.
        /// Excluding (0,0) then covers all eight neighbours. An in-bounds cell holding a Ready
        /// piece is reclassed; an empty cell or a piece in any other situation gets a newly
        /// instantiated cube. Pa[0] plays on every in-bounds cell.
        /// </summary>
        private void CubeCreation()
        {
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    if (i * j < 2 && i * j > -2)
                    {
                        if (i != 0 || j != 0)
                        {
                            int x = (int)LastPos.x + i;
                            int y = (int)LastPos.y + j;
                            if (x >= 0 && y >= 0 && x < Grid.Width && y < Grid.Height)
                            {
                                Piece piece = PieceManager.PieceMap[x * Witdh + y];
                                PieceManager.SummonType type = PieceManager.SummonType.cube_1;
                                if (!cube1)
                                    type = PieceManager.SummonType.cube_2;

                                if (piece && piece.situation == PieceManager.PieceSituation.Ready)
                                {
                                    piece.ChooseClass(piece.Position,PieceDataManager.GetPieceData((int)type),false);
                                }
                                else
                                    PieceManager.action.PieceInstantiate(x, y, null, (int)type);
                                PieceManager.action.InstantiateParticle(new Vector2(x, y), Pa[0], -5, null);
                            }
                        }
                    }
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

            if (param == 8003)
            {
                CubeCreation();
                PlaySound(0, 0);
                if (Situation == PieceManager.PieceSituation.Action)
                    Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }
}
