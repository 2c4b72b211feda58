/*
 * A boss that attacks at the end of every turn unless it is skill-waiting. The attack animation's
 * 8003 callback changes random normal pieces into the state Tg[Target.a] and then starts a move.
 * When the move ends, EndMoving runs checkFlame. checkFlame damages each nearby piece in that
 * state and adds one Hp per piece, so such pieces left next to the boss heal it. Each hit costs
 * one Hp, and the boss is removed once at zero.
 */
using GameScene.Manager;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class WinterGeneral : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 2, 2, true);
        }

        #region スキル待たされている状態になる
        public override void SkillWait(int round)
        {
            sozai[SozaiType.skill] = round;
            Debug.Log("スキルWait");
            bossChild.SkillWait(2);
        }
        #endregion スキル待たされている状態になる

        #region 消されたら消える
        public override void SkillDamage()
        {
            Damage1();
        }
        public override void SkillDamage(int num)
        {
            // Pre-adjusts so that Damage1's decrement completes a loss of num. For example, Hp 10
            // with num 4 becomes 7 here and 6 after Damage1.
            Hp = Hp - num + 1;
            Damage1();
        }
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage1();
        }
        #endregion 消されたら消える優先

        #region 隣の駒が消されたら消える
        public override void GimmickDamage(Piece gim = null)
        {
            Damage1();
        }
        public override void Damage(int matchX, int matchY)
        {
            Damage1();
        }
        #endregion 隣の駒が消されたら消える

        #region ターン開始
        public override void BeginOfTurn()
        {

        }
        #endregion ターン開始

        #region ターン終了
        public override void EndOfTurn()
        {
            // While waiting, the attack is skipped and the counter drops by one. When it reaches
            // zero the display returns to idle.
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
            BossAnimation();
        }
        #endregion

        void Damage1()
        {
            Hp -= 1;
            PlaySound(0, 0);
            bossChild.Damage(Hp, false);
            if (Hp <= 0)
            {
                // dead makes sure the boss is deleted only once when several hits land after Hp
                // reaches zero.
                if (dead) return;
                dead = true;
                GimDelete(Id, true, 56);
            }

            PieceManager.action.InstantiateParticle(Position, Pa[0], -5, null);

            if (sozai[(int)Sozai.skill] > 0) return;
        }

        void checkFlame()
        {
            int count = 0;
            // Example: three matching pieces next to the boss each take a hit, count becomes 3,
            // and the boss gains 3 Hp.
            List<Piece> pieceList = PieceManager.GetNearPieceAll(LastPos, (PieceManager.PieceState)Tg[(int)Target.a], false);
            for (int i = 0; i < pieceList.Count; i++)
            {
                count++;
                pieceList[i].GimmickDamage(Container);
            }
            if (count > 0)
            {
                Hp += count;
                bossChild.SetHp(Hp, 0.7f, 0.7f, true);
            }
        }

        void Flame()
        {
            PlaySound(1, 1);
            // Converts normal pieces into the Tg[Target.a] state with Acquisition and the flame
            // particle.
            PieceManager.action.RandomPieceChangeState(PieceManager.PieceState.normal, Acquisition, (PieceManager.PieceState)Tg[(int)Target.a],
                Pa[(int)Particle.flame], 7);
        }

        void DamageIdleReturn()
        {
            bossChild.Damage(Hp, true);
        }

        void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }
        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                Flame();
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
                // Flame runs before the move starts, so the changed pieces are already on the
                // board when checkFlame runs at the end of the move.
                StartPieceMove(Tg[(int)Target.b], 0.35f);
            }
        }
        public override void EndMoving()
        {
            checkFlame();
        }
    }
}
