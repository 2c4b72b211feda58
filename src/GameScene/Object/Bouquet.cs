/*
 * Runs a bouquet gimmick where every damage path calls Damage(). Damage returns at once if dead,
 * otherwise lowers HP, updates bossChild, spawns particle 241 and runs Skill0, which turns one
 * random normal piece into a flower summon. At 0 HP the bouquet dies through CheckTargetDie.
 * SkillDelete kills it directly.
 */
using UnityEngine;
using System;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class Bouquet : Gimmick
    {
        /// <summary>
        /// Set before Skill0 and cleared at its end, so a Damage call made during Skill0 still
        /// costs HP but skips the skill and the death check. SkillDelete leaves it set.
        /// </summary>
        private bool attack;

      

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            bossChild.Init(null,false);
        }

        public override void SkillDelete()
        {
            attack = true;
            dead = true;
            PlaySound(1, 1);
            Container.CheckTargetDie(true, 0);
        }

        public override void SkillDamage()
        {
            Damage();
        }

        /// <summary>
        /// num is ignored here, so each skill hit removes exactly one HP.
        /// </summary>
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
        public override void Damage(int x, int y)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {

        }
        public override void EndOfTurn()
        {
        }


        void Damage()
        {
            
            // Checked before the HP change, so a dead bouquet takes no more damage.
            if (dead) { return; }


            Hp -= 1;


            bossChild.Damage(Hp,true);




            if (attack == true) { return; }
            attack = true;
            PieceManager.action.InstantiateParticle(Position, 241, -5f);
            Skill0();

                if (Hp <= 0)
                {

                    dead = true;
                    PlaySound(1, 1);
                    Container.CheckTargetDie(true, 0);
                }
                else
                {
                    PlaySound(0, 0);
                }

        }


        void Skill0()
        {
            var pie = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 1, true, 6);
            for (int i = 0; i < pie.Count; i++)
            {
                if (pie[i])
                {
                    PlaySound(1, 1);
                    // r runs from 0 to 99. Below 10 gives flower_1 (10%), 10 to 29 gives flower2
                    // (20%), and anything else keeps flower3 (70%). For example, r = 25 gives
                    // flower2.
                    int r = UnityEngine.Random.Range(0, 100); 
                    PieceManager.SummonType small = PieceManager.SummonType.flower3;
                    if (r < 10)
                    {
                        small = PieceManager.SummonType.flower_1;
                    }
                    else if (r < 30)
                    {
                        small = PieceManager.SummonType.flower2;
                    }
                    
                    PieceManager.action.InstantiateParticle(pie[i].Position, 198, -5f);
                    // The SummonType value is used directly as the piece-data id for the
                    // conversion.
                    pie[i].ChooseClass(Vector2.zero, PieceDataManager.GetPieceData((int)small), false,false);
                }
            }
            attack = false;
        }

        void DamageIdleReturn()
        {
            bossChild.Damage(Hp,false);
        }



    }
}
