/*
 * Runs a boss that loses one Hp for every kind of hit and mirrors its Hp on bossChild; the first
 * time Hp reaches zero, it is removed with GimDelete. At each end of turn it counts down a wait,
 * or it walks up to two random steps. It then rolls a 30% chance to speed up dynamite counters and
 * triggers the boss animation if that roll or the Hp-based dynamite flag is set. The animation
 * event 8003 then runs the flagged skills, so the flags set during the turn are only acted on
 * after that event fires.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;

namespace GameScene.Object
{
    public class Maki : Gimmick
    {
        /// <summary>
        /// randomX is reused as the 0–99 roll for Skill1. Both values are also passed to Skill0's
        /// particle position.
        /// </summary>
        int randomY = 0;
        int randomX = 0;

        /// <summary>
        /// dyna is set when a hit leaves Hp at a multiple of 5, and skill1 is set by the 30% roll;
        /// BeginOfTurn clears both.
        /// </summary>
        bool dyna = false;
        bool skill1 = false;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;

            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);

            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5.0f, 0.1f, false);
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
            // Adds 1 back because Damage subtracts 1, so the net loss is num. For example, with Hp
            // 10 and num 3, Hp becomes 8 and then 7.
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
            dyna = false;
            skill1 = false;
            randomY = 0;
        }

        public override void EndOfTurn()
        {
            // Counts the wait down at each end of turn. The turn it reaches zero, it returns to
            // idle instead of moving.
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
                else
                {
                    DamageIdleReturn();
                }
            }
            else
            {
                Container.runCortian(MakiMove);
            }
        }

        private void Damage()
        {
            Hp--;

            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
            bossChild.Damage(Hp, true);
            Debug.Log("Maki Hp" + Hp);

            if (Hp <= 0)
            {
                // dead makes sure GimDelete runs only once, even if hits keep arriving at zero Hp.
                if (dead)
                {
                    return;
                }

                dead = true;
                bossChild.SetHp(Hp, 5.0f, 0.1f, false);
                GimDelete(this.Id, true, 56);
            }

            if (sozai[4] > 0)
            {
                return;
            }

            DamageIdleReturn();

            // With Hp going 9, 8, 7, 6, 5, only the hit that leaves 5 sets dyna.
            if (Hp % 5 == 0)
            {
                dyna = true;
            }
        }
        
        //在棋盤上的地雷計數器 -1 , 放一個在場上
        private void Skill0(int num)
        {
            Debug.Log("Maki Dynamite");

            // Takes the first usable index in the order RandomManager.GetRandom returns them. The
            // column is index % 9, and indices in columns 7 and 8 are skipped; for example, index
            // 20 gives column 2.
            int[] randomNumber = RandomManager.GetRandom(Grid.Width * Grid.Height);

            for (int i = 0; i < randomNumber.Length; i++)
            {
                int currentPosX = randomNumber[i] % 9;

                if (currentPosX > 6)
                {
                    continue;
                }

                int currentPosY = randomNumber[i] / 9;

                Piece p = PieceManager.PieceMap[randomNumber[i]];

                // Only a Ready normal piece is turned into piece data 56, and only one per call.
                if (p && p.situation == PieceManager.PieceSituation.Ready && p.State == PieceManager.PieceState.normal)
                {
                    PieceManager.action.InstantiateParticle(new Vector2(randomX, randomY), Pa[0], -5.0f, null);
                    p.ChooseClass(p.Position, PieceDataManager.GetPieceData(56));

                    return;
                }
            }
        }

        //將在場上的地雷計數器們 最少 +1
        private void Skill1(int x)
        {
            Debug.Log("Dynamite CoolDown "+ x);
            // Sets the shared counter change, then has every dyna or dynaPiece on the 81 cells
            // react through AnimCallFunc(81).
            PieceManager.action.DynaCountMinus = x;

            for (int i = 0; i < 81; i++)
            {
                Piece p = PieceManager.PieceMap[i];
                if (p)
                {
                    if (p.State == PieceManager.PieceState.dyna ||p.State == PieceManager.PieceState.dynaPiece)
                    {
                        p.theOne.AnimCallFunc(81);
                    }
                }

            }
        }

        IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;

            int tryTime = 0;

            // Makes at most two swaps. It stops early when getAroundNoGimmickSpaceRandomly returns
            // nilVector3, meaning there is no free neighbour.
            while (tryTime<2)
            {
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);

                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;

                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];

                    // Only swaps into an empty cell or one whose piece is dropping; otherwise it
                    // draws again without counting a try.
                    if (!gim || (gim && gim.drop))
                    {
                        PieceManager.SwapGimmickPiece(this.Container, Position, nextPos, 0.4f, 0f, false);
                    }
                    else
                    {
                        continue;
                    }

                    tryTime++;

                    yield return new WaitForSeconds(0.42f);
                    // 等待交換結束
                }
                else
                {
                    break;
                }
            }

            // A roll below 30 out of 0–99 gives about a 30% chance of Skill1 each turn.
            randomX = Random.Range(0, 100);

            if (randomX < 30)
            {
                skill1 = true;
            }

            if (dyna || skill1)
            {
                BossAnimation();
            }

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
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                // Runs Skill0 twice while dyna is set, placing up to two dynamites.
                for (int i = 0; i < 2; i++)
                {
                    if (dyna)
                    {
                        Skill0(1);
                    }
                }

                if (skill1)
                {
                    Skill1(2);
                }

                PlaySound(0, 0);

                // Brings the Action state that BossAnimation set back to Ready.
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
