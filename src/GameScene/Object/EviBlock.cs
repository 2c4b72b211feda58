/*
 * One-shot gimmick. The first hit of any listed kind calls GenerateMarco with type 2 and its
 * Acquisition value, assigns its eviCount to GameManager's EviCount and deletes itself.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class EviBlock : Gimmick
    {
        /// <summary>
        /// Never changed in this class; passed to GameManager.EviCount on removal.
        /// </summary>
        private int eviCount = 1;

        // Use this for initialization
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDelete()
        {
            this.DamageProcess();
        }

        public override void GimmickDamage(Piece piece)
        {
            this.DamageProcess();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.DamageProcess();
        }

        public override void MatchDamage(int x, int y)
        {
            this.DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.DamageProcess();
        }

        private void DamageProcess()
        {
            // The dead flag stops simultaneous hits, such as a match and an area hit, from
            // generating twice.
            if (this.dead)
            {
                return;
            }

            this.dead = true;
            this.GenerateEvi();
        }

        private void GenerateEvi()
        {
            PieceManager.action.GenerateMarco(
                this.Position,
                default(Quaternion),
                2,
                this.Acquisition);

            GameManager.action.EviCount = this.eviCount;

            this.Container.Delete();
        }
    }
}
