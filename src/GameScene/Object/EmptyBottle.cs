/*
 * One-shot gimmick. The first delete, gimmick, power or area hit plays a sound and particle and
 * removes it with ScaleAndDestroy at 0.7.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class EmptyBottle : Gimmick
    {
        // Use this for initialization
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDelete()
        {
            this.DamageProcess();
        }

        // システムによるギミックへのダメージ
        public override void GimmickDamage(Piece piece)
        {
            this.DamageProcess();
        }

        // パワーゲージによるダメージ
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.DamageProcess();
        }

        private void DamageProcess()
        {
            // Later hits while it is scaling away do nothing.
            if (this.dead)
            {
                return;
            }

            this.dead = true;
            this.PlaySound(0, 0);
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[0]);
            this.Container.ScaleAndDestroy(false, false, 0.7f);
        }
    }
}
