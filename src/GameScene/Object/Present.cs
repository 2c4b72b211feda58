/*
 * Turns itself into a random power piece the first time any damage reaches it. Skill delete,
 * gimmick, power and match damage all go to one guarded handler, which sets the shared dead flag,
 * plays its sound and rewrites its container's state and colour.
 */
using UnityEngine;

using GameScene.Manager;

using Random = UnityEngine.Random;

namespace GameScene.Object
{
    public class Present : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDelete()
        {
            DamageProcess();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        private void DamageProcess()
        {
            // The dead flag turns later hits into no-ops, so the conversion happens only once.
            if (dead)
            {
                return;
            }

            dead = true;

            PlaySound(0);
            SummonPresent();
        }

        private void SummonPresent()
        {
            AudioManager.PlaySoundEffect(AudioManager.GameSe.donutGet);

            PieceManager.PieceState summon = PieceManager.PieceState.arrowVertical;
            // Integer Random.Range excludes the upper bound, so type runs from 0 to PieceLimit -
            // 1.
            int type = Random.Range(0, StageManager.PieceLimit);

            // The roll runs 0–99: below 70 gives arrowVertical, 70–89 gives bomb and 90–99 gives
            // rainbow. For example, a roll of 80 yields bomb.
            int percent = Random.Range(0, 100);

            if (percent < 35)
            {
                summon = PieceManager.PieceState.arrowVertical;
            }
            else if (percent < 70)
            {
                summon = PieceManager.PieceState.arrowVertical;
            }
            else if (percent < 90)
            {
                summon = PieceManager.PieceState.bomb;
            }
            else
            {
                summon = PieceManager.PieceState.rainbow;
            }

            Container.ChangeState(summon, (PieceManager.PieceType) type, 1);
        }
    }
}
