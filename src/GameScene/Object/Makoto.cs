/*
 * Makoto is a boss that takes hits through several damage overrides, all of which call the private
 * Damage. Damage lowers Hp, updates the boss display, deletes the boss once Hp reaches zero, and
 * raises the cloud count. SkillWait stores a wait count in sozai[4]. While that count is positive,
 * EndOfTurn only counts it down and Damage leaves the display alone. Outside a wait, the kawaisou
 * flag flips at each end of turn, so every second such turn calls BossAnimation, which sets
 * Situation to Action. The animation then calls AnimCallFunc with 8003, which runs RandomCloud
 * numCloud times and restores Ready.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    /// <summary>
    /// Boss that triggers its cloud-summon animation every second turn; it places two clouds per
    /// summon, and three once Hp is 6 or lower.
    /// </summary>
    public class Makoto : Gimmick
    {
        int randomY=0;
        int randomX=0;
        int randomCloud = 0;
        int numCloud = 2;

        /// <summary>
        /// False means the next eligible end of turn only arms the flag. True means that turn plays
        /// the summon animation and clears the flag.
        /// </summary>
        bool kawaisou = false;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {

            Container.isBoss = true;

            PieceManager.action.LoadParticle(56);
            bossChild.Init(this, true);

            bossChild.SetHp(Hp, 5.0f, 0.1f, false);
        }

        public override void SkillWait(int round)
        {
            // While sozai[4] is above zero, EndOfTurn only counts it down, and Damage returns
            // before DamageIdleReturn and the numCloud check.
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
            // Adds one back because Damage() subtracts one, so the total loss is exactly num.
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
        }

        public override void EndOfTurn()
        {
            // For example, with SkillWait(2) the first end of turn goes from 2 to 1 and returns.
            // The second goes from 1 to 0, returns to idle and returns again, so neither turn
            // flips kawaisou.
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
                    return;
                }
            }
            //Boss動作

            if (!kawaisou)
            {
                kawaisou = true;
            }
            else
            {
                BossAnimation();
                kawaisou = false;
            }
        }

        private void Damage()
        {
            Hp--;
            Debug.Log("Makoto Hp" + Hp);

            bossChild.Damage(Hp, true);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);

            if (Hp <= 0)
            {
                // This stops GimDelete from running twice when hits arrive after death. The method
                // does not return after GimDelete, so the later steps still run.
                if (dead)
                {
                    return;
                }
                dead = true;
                bossChild.SetHp(Hp, 5.0f, 0.1f, false);
                GimDelete(this.Id, true, 56);
        
            }

            // During a wait, a hit that takes Hp to 6 or lower does not raise numCloud. The change
            // waits for a hit after the wait has ended.
            if (sozai[4] > 0)
            {
                return;
            }

            DamageIdleReturn();


            // Once set to 3, numCloud never goes back to 2, even if Hp changes later.
            if (Hp <= 6)
            {
                numCloud = 3;
            }

        }

        private void RandomCloud() //放雲
        {
            int[] randomNumber = RandomManager.GetRandom(Grid.Width * Grid.Height);

            // The shuffled slots are scanned in order, and the first usable piece is converted. If
            // no slot qualifies, no cloud is placed.
            for (int i=0; i < randomNumber.Length; i++)
            {
                // Rows of 9 with columns 7 and 8 skipped, the same layout as the Maki dynamite
                // placement.
                int currentPosX = randomNumber[i] % 9;

                if (currentPosX > 6)
                {
                    continue;
                }

                int currentPosY = randomNumber[i] / 9;

                Piece p = PieceManager.PieceMap[randomNumber[i]];

                if (p && p.situation == PieceManager.PieceSituation.Ready && p.pieceClass==PieceManager.PieceClass.UsualPiece)
                {
                    // Range(0, 101) gives 0 to 100: 0–45 keep cloud_1, and 46–100 give cloud_2;
                    // both later branches pick cloud_2.
                    randomCloud = Random.Range(0, 101);

                    PieceManager.SummonType sumCloud = PieceManager.SummonType.cloud_1; //基本雲雷

                    if (randomCloud >= 46 && randomCloud <= 87)
                    {
                        sumCloud = PieceManager.SummonType.cloud_2; //下雨
                    }

                    if (randomCloud > 87)
                    {
                        sumCloud = PieceManager.SummonType.cloud_2; //暴雨
                    }

                    PieceManager.action.InstantiateParticle(p.Position, Pa[0], -5.0f, null);
                    p.ChooseClass(p.Position, PieceDataManager.GetPieceData((int)sumCloud));
                    return;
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
                // Each call converts at most one piece, so fewer clouds appear when few pieces
                // qualify.
                for (int i = 0; i < numCloud; i++)
                {
                    RandomCloud();
                }

                PlaySound(0, 0);

                // Returns to Ready only if nothing else changed the state during the animation.
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }

    }
}
