/*
 * A boss gimmick whose special move calls GenerateMarco with a decrease amount. Each hit lowers Hp
 * by one through bossChild. When no skill wait is pending, it arms kujyo once Hp is at or below 25
 * and a multiple of 5. At end of turn, unless a skill wait in sozai[4] is counting down, it steps
 * once to a random free cell and, if armed, starts the boss animation. The 8003 callback applies
 * DECREASE_AMOUNT and raises PieceManager.action.Kujo, which BeginOfTurn clears along with kujyo.
 */
using GameScene.Manager;
using UnityEngine;
using System.Collections;

namespace GameScene.Object
{
    public class Kujyo : Gimmick
    {
        /// <summary>
        /// Armed by damageAction, read at the end of MakiMove, and cleared in BeginOfTurn.
        /// </summary>
        bool kujyo;
        bool doesPassBegin;

        /// <summary>
        /// Passed as decreaseNum when the 8003 callback fires.
        /// </summary>
        const int DECREASE_AMOUNT = 5;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            PieceManager.action.LoadParticle(56);
            PieceManager.action.LoadParticle(58);
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f);
        }

        public override void Damage(int matchX, int matchY)
        {
            damageAction();
        }

        public override void SkillDamage()
        {
            damageAction();
        }

        /// <summary>
        /// The +1 offsets damageAction's own decrement, so the net loss is num. With Hp 25 and num
        /// 5, Hp becomes 21 and then 20; 20 is at most 25 and divisible by 5, so kujyo is armed.
        /// </summary>
        public override void SkillDamage(int num)
        {
            Hp = Hp - num + 1;
            damageAction();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageAction();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            damageAction();
        }

        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Debug.Log("スキルWait");

            bossChild.SkillWait(2);
        }

        /// <summary>
        /// Resets the shared Kujo flag and the local arming flag, so one callback's effect lasts
        /// only until the next turn begins.
        /// </summary>
        public override void BeginOfTurn()
        {
            PieceManager.action.Kujo = false;
            kujyo = false;
            PieceManager.action.Kujo = false;
        }

        /// <summary>
        /// A pending skill wait uses up the turn: it decrements, restores the idle pose when it
        /// reaches zero, and no move happens.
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
                Container.runCortian(MakiMove);
            }
        }

        /// <summary>
        /// The arming test needs both Hp &lt;= 25 and Hp % 5 == 0. Landing on Hp 30 arms nothing,
        /// while landing on 25, 20, 15, 10 or 5 arms kujyo. The death branch does not return, so
        /// the tail still runs after a kill unless a skill wait is pending.
        /// </summary>
        private void damageAction()
        {
            Hp -= 1;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);
            bossChild.Damage(Hp);
            Debug.Log("kujyo Hp " + Hp);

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
            if (Hp <= 25 && Hp % 5 == 0)
            {
                kujyo = true;
            }
        }

        private void decreaseTurn(int decreaseNum)
        {
            // 行列の回収ターンを減らす
            PieceManager.action.GenerateMarco(this.Position, default(Quaternion), 3, decreaseNum);
            PieceManager.action.Kujo = true; // なんかここではtrueだけどBeginOfTurnで全部リセットしてる
        }

        /// <summary>
        /// Makes one step under the same rules as the other movers. When kujyo is armed,
        /// BossAnimation runs as its own coroutine. The final check sets Ready only if Situation is
        /// still Moving, which leaves any Action state in place.
        /// </summary>
        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            for (int i = 0; i < 1; i++)
            {
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    if (!gim || (gim && gim.drop))
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else
                    {
                        i--;
                        continue;
                    }

                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            if (kujyo)
            {
                //行列のアイコンを出す
                Container.runCortian(BossAnimation);
            }

            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }
        void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        // スタンプの表示後に呼ばれるやつ
        private IEnumerator BossAnimation()
        {
            // Action is set before the 0.25 s pause and the bossChild trigger follows it;
            // AnimCallFunc later returns the state to Ready.
            Situation = PieceManager.PieceSituation.Action;
            yield return new WaitForSeconds(0.25f);
            bossChild.ChildTrigger();
        }


        public override void AnimCallFunc(int param)
        {

            // Only param 8003 acts: it applies the decrease, plays the sound and releases Action
            // back to Ready.
            if (param == 8003)
            {
                decreaseTurn(DECREASE_AMOUNT);
                PlaySound(0, 0);
                if (Situation == PieceManager.PieceSituation.Action)
                    Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }
}
