/*
 * A boss piece that loses one Hp for each hit of any kind, shows its health on bossChild, and is
 * deleted once Hp reaches zero. EndOfTurn drives its attack cycle. While the wait counter in
 * sozai[4] is positive, it counts down and calls StopSleep when the counter reaches zero.
 * Otherwise it enters the Action situation and triggers the child animation. That animation calls
 * back AnimCallFunc with 8003, which runs MakeSleep to put random normal pieces into the sle state
 * and returns the situation to Ready.
 */
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace GameScene.Object
{
    public class TeacherMakoto : Gimmick
    {

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5, 0.1f, false);
        }

        public override void SkillWait(int round)
        {
            // sozai[4] holds the remaining wait rounds. While it is positive, EndOfTurn counts
            // down instead of attacking, and Damage skips the idle return.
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
            // Subtracting num - 1 here and one more inside Damage removes num in total; e.g. num 3
            // with Hp 5 leaves Hp 2.
            Hp -= num - 1;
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
        public override void BeginOfTurn() { }

        public override void EndOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }
                // Only the turn that brings the counter to zero wakes the boss, and the attack
                // cycle resumes on the following turn.
                if (sozai[4] != 0)
                {
                    return;
                }
                bossChild.StopSleep();
            }
            else
            {
                BossAnimation();
            }
        }
        void Damage()
        {
            Hp -= 1;
            bossChild.Damage(Hp, true);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);
            if (Hp <= 0)
            {
                // The dead flag keeps a second zero-Hp hit from replaying the death sound and
                // deleting the piece again.
                if (dead)
                    return;

                dead = true;

                PlaySound(2, 4);
                GimDelete(Id, true);
                return;
            }

            int seN = Random.Range(0, 3);
            PlaySound(0, seN);

            // While waiting, the health display is not sent back to its idle state after a hit.
            if (sozai[4] > 0)
            {
                return;
            }
            DamageIdleReturn();
        }
        void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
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
                MakeSleep();
                if (Situation == PieceManager.PieceSituation.Action)
                    Situation = PieceManager.PieceSituation.Ready;
            }
        }
        public void MakeSleep()
        {
            // Acquisition sets how many normal pieces are requested, and the loop skips null
            // entries in the returned list.
            List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, Acquisition, true);
            PlaySound(1, 3);
            for (int i = 0; i < pieces.Count; i++)
            {
                if (pieces[i])
                {
                    PieceManager.action.InstantiateParticle(pieces[i].Position, Pa[0], -5);
                    pieces[i].ChangeState(PieceManager.PieceState.sle, pieces[i].type, 1);
                }
            }
            Situation = PieceManager.PieceSituation.Ready;
        }
    }
}
