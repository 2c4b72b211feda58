/*
 * Gimmick that reacts to area, power and gimmick damage with only a sound and a particle. These
 * handlers never change its Hp or remove it.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class Dummy : Gimmick
    {
        public override void Damage(int x, int y)
        {
            this.Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.Damage();
        }

        private void Damage()
        {
            this.PlaySound(0, 0);
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[0]);
        }
    }
}
