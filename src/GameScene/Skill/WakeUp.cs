/*
 * Wakes sleeping pieces. Chosen takes cells in state sle, and each is lifted above the mask as its
 * hit animation ends. AfterAnimation lowers the mask, calls PieceAction on each selected piece's
 * theOne, and returns to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class WakeUp : RandomSubSkill
    {
        /// <summary>
        /// 寝ている駒を起こす
        /// </summary>

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State==PieceManager.PieceState.sle;
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            // Pieces are acted on in xs order, after the mask has been lowered.
            for(int i = 0; i < x; i++)
            {
                PieceManager.PieceMap[xs[i]].theOne.PieceAction();
            }

            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();

        }
    }
}
