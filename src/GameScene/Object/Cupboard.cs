/*
 * Dispenser gimmick that is never removed by these handlers. Every hit plays a sound and may spawn
 * the gimmick from Tg[0] at this cell's last position. It also flashes a second sprite if one is
 * set.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using System.Collections;
    using UnityEngine;

    public class Cupboard : Gimmick
    {
        // ギミック生成時の処理
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDamage()
        {
            this.Damage();
        }

        // パワーゲージによるダメージ
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.Damage();
        }

        // システムによるギミックへのダメージ
        public override void GimmickDamage(Piece gim = null)
        {
            this.Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.Damage();
        }

        private void Damage()
        {
            this.PlaySound(0, 0);
            // Random.Range over ints excludes 100, so ran is 0 to 99 and the spawn chance is
            // (limit+1)%; for example, a limit of 29 gives 30%.
            var ran = Random.Range(0, 100);
            if (ran <= this.Container.limit)
            {
                var gim = PieceManager.CreateGimmickAtOutOfRange(
                    this.Tg[0],
                    GridManager.create.GetPieceParent);
                // The spawned gimmick is placed over this cell by local position under the grid's
                // piece parent.
                gim.transform.localPosition = this.LastPos;
                gim.CheckTargetDie(true);
            }

            if (this.mySprites[1] != null)
            {
                this.Render.sprite = this.mySprites[1];
                this.Container.runCortian(this.ChangeImage);
            }
        }

        /// <summary>
        /// Puts mySprites[0] back after 0.35 seconds, ending the flash.
        /// </summary>
        private IEnumerator ChangeImage()
        {
            yield return new WaitForSeconds(0.35f);
            this.Render.sprite = this.mySprites[0];
        }
    }
}
