/*
 * Collectible gimmick. The first delete, gimmick, power, match or area hit calls GenerateMarco
 * with type 0 and this piece's Acquisition value, plays the donut sound and deletes the container.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class Donut : Gimmick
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
        public override void GimmickDamage(Piece gim = null)
        {
            this.DamageProcess();
        }

        // パワーゲージによるダメージ
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.DamageProcess();
        }

        // マッチ処理による剥がれ条件の場合
        public override void MatchDamage(int x, int y)
        {
            this.DamageProcess();
        }

        // manipulate, special, boss等のマッチ、ダメージ時にそのエリアにあるピースへのダメージ
        public override void Damage(int matchX, int matchY)
        {
            // 自分以相手がスペシャルマッチした場合
            this.DamageProcess();
        }

        private void DamageProcess()
        {
            // The dead flag stops several damage sources in one turn from collecting the same
            // donut twice.
            if (this.dead)
            {
                return;
            }

            this.dead = true;
            this.GenerateDonuts();
        }

        private void GenerateDonuts()
        {
            PieceManager.action.GenerateMarco(
                this.Position,
                default(Quaternion),
                0,
                this.Acquisition);

            AudioManager.PlaySoundEffect(AudioManager.GameSe.donutGet);
            this.Container.Delete();
        }
    }
}
