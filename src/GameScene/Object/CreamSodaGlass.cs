/*
 * One-shot gimmick. The first delete, gimmick or power hit plays a sound and particle and starts a
 * 0.7 scale animation. That animation's callback with parameter 122 replaces this container's
 * content with piece data 361 at its last position.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class CreamSodaGlass : Gimmick
    {
        // ギミック生成時の処理
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(AnimatorType.CUBE);
            this.Render.sprite = this.mySprites[0];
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

        private void DamageProcess()
        {
            // The dead flag makes repeated hits during the animation do nothing.
            if (this.dead)
            {
                return;
            }

            this.dead = true;
            this.PlaySound(0, 0);
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[0]);
            this.Container.ScaleAndCallBack(0.7f);
        }

        /// <summary>
        /// Called from the animation started by ScaleAndCallBack; only parameter 122 triggers the
        /// swap.
        /// </summary>
        public override void AnimCallFunc(int param)
        {
            if (param == 122)
            {
                this.DeleteCube();
            }
        }

        private void DeleteCube()
        {
            this.Container.ChooseClass(this.LastPos, PieceDataManager.GetPieceData(361));
        }
    }
}
