/*
 * Runs a cherry boss that, on init and on restore, summons three part gimmicks of summon type
 * Tg[1] in the cells above, left and upper-left of its own cell, and keeps them in vally. Every
 * damage path calls Damage(), which lowers HP, counts the hit in sozai[1], spawns particle Pa[0]
 * and redraws the HP bar. At 0 HP it destroys the parts and deletes itself. Past Container.limit
 * hits, when Tg[2] is non-zero, it turns into data Tg[2]. Otherwise every HP that is a multiple of
 * 3 fires Skill0, unless SkillWait has stunned it for sozai[4] rounds.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{

    /// <summary>
    /// チェリーボス
    /// </summary>
    public class BossCherry : Gimmick
    {
        BigBossRender bossBar;
        private bool skill0;
        private bool skill1;

        /// <summary>
        /// Holds the three summoned parts so Damage can destroy them when the boss dies.
        /// </summary>
        private Piece[] vally = new Piece[3];

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;

            GameObject a = PieceManager.action.InstantiateParticle(Vector3.zero, Pa[4], -1f, Animator.transform);
            if (a && a.GetComponent<BigBossRender>())
            {
                // Places the HP bar at a fixed local offset on the animator transform.
                a.transform.localPosition = new Vector3(-0.5f, -0.43f);
                bossBar = a.GetComponent<BigBossRender>();
                bossBar.RenderSpriteNum(Hp,false);
            }
            // Saves the starting HP so SaveDataFukki can restore the bar's full length.
            sozai[0] = Hp;
            CreateParts();
            PieceManager.action.InstantiateParticle(new Vector3(Position.x + 0.5f, Position.y + 0.5f), Pa[1], -5f);
        }

        public override void SaveDataFukki()
        {
            bossBar.startHp = sozai[0];
            bossBar.RenderSpriteNum(Hp, false);

        }


        public override void EndSetFukki()
        {
            CreateParts();
        }

        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Debug.Log("スキルWait");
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
            // Takes off num - 1 here because Damage() removes one more. Hp 10 with num 3 gives 8,
            // then 7.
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

        }

        /// <summary>
        /// Only counts the stun down, from 2 to 1 to 0. Nothing else happens at end of turn.
        /// </summary>
        public override void EndOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4]--;

                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if (sozai[4] != 0)
                {
                    return;
                }
            }

        }

        void Damage()
        {
            Hp -= 1;
            sozai[1]++;
            PieceManager.action.InstantiateParticle(new Vector3(Position.x - 0.5f, Position.y + 0.5f), Pa[0], -5f);
            bossBar.RenderSpriteNum(Hp, false);

            if (Hp <= 0)
            {

                if (dead) { return; }
                dead = true;
                Debug.LogError("BossCherry Die");
                PlaySound(0, 2);

                for (int i = 0; i < vally.Length; i++)
                {
                    if (vally[i])
                    {
                        vally[i].ScaleAndDestroy(false, false);
                    }
                }
                PieceManager.action.InstantiateParticle(new Vector3(Position.x - 0.5f, Position.y + 0.5f), Pa[3], -5f);
                GimDelete(Tg[3],false,0);
            }
            else
            {
                
                AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);
                // Once the hit count exceeds the container's limit, the boss becomes data Tg[2],
                // carrying over its HP, sozai and Acquisition.
                if (sozai[1] > Container.limit && Tg[2] != 0)
                {
                    PlaySound(1, 1);
                    Container.SetData(Tg[2], Hp, 0, State, sozai,Acquisition);
                }
                else
                {
                    PlaySound(0, 0);

                    // A stunned boss takes damage but never fires its skill.
                    if (sozai[4] > 0)
                    {
                        return;
                    }
                    else
                    {
                        // The skill fires on HP 9, 6 and 3, but not on 8 or 7.
                        if (Hp % 3 == 0)
                        {
                            Skill0();
                        }
                    }
                }
            }
        }

        private void Skill0()
        {
            // Turns one normal piece into data Tg[0], using particle Pa[2].
            PieceManager.action.ChangePiecebyId(PieceManager.PieceState.normal, Tg[0], 1,Pa[2]);
        }

        void CreateParts()
        {
            Piece nextp = null;
            var target = 0;
            // Needs a row above, so y + 1 must stay at most 8. If it cannot, or if x is 0, the
            // method returns early and SetSprite is never run.
            if ((int)LastPos.y < 8)
            {
                Debug.LogWarning("part 1");
                // The cell above is x * Witdh + y + 1. At (4,2) on width 9 that is slot 39.
                target = (int)LastPos.x * Witdh + (int)LastPos.y + 1;
                nextp = PieceManager.PieceMap[target];
                vally[0] = (PieceManager.RegenGim((PieceManager.SummonType)Tg[1], target));
            }else
            {
                return;
            }

            if (LastPos.x > 0)
            {
                Debug.LogWarning("part 2");
                target = ((int)LastPos.x - 1) * Witdh + (int)LastPos.y;
                nextp = PieceManager.PieceMap[target];
                vally[1] = (PieceManager.RegenGim((PieceManager.SummonType)Tg[1], target));
            }else
            {
                return;
            }

            Debug.LogWarning("part 3");
            // The upper-left cell (x - 1, y + 1). Both earlier checks already guarantee it lies on
            // the board.
            target = ((int)LastPos.x - 1) * Witdh + (int)LastPos.y  +  1;
            nextp = PieceManager.PieceMap[target];
            vally[2] = (PieceManager.RegenGim((PieceManager.SummonType)Tg[1], target));

            SetSprite();


        }

        void SetSprite()
        {
            Debug.LogWarning("part 4");
           // The boss shows sprite 0 and the parts show sprites 1 to 3 in vally order. This runs
           // only after all three parts exist, because it uses every slot.
           Render.sprite = mySprites[0];


            for (int i = 0; i < vally.Length; i++)
            {
                vally[i].render.sprite = mySprites[i + 1];
                // Calls GimmickDamage on each part with the boss container as the source.
                vally[i].GimmickDamage(Container);
            }
        }

    }
}
