/*
 * Wakes sleeping pieces in the same way as WakeUp, but chains the sub-skill named by afterSkill
 * instead of returning to Playing. Chosen takes cells in state sle, each is lifted as its hit
 * animation ends, and AfterAnimation calls PieceAction on each theOne before FinishSkill passes
 * control on.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class WakeUpAndAnotherSkill : RandomSubSkill
    {
        /// <summary>
        /// 寝ている駒を起こした後、別の効果を発動する
        /// </summary>

        public string afterSkill;//その後発動する効果の名前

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

            // Every selected piece is acted on before the chained sub-skill starts.
            for(int i = 0; i < x; i++)
            {
                PieceManager.PieceMap[xs[i]].theOne.PieceAction();
            }

            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            
            // The follow-up receives three times the number of pieces selected, so waking 4 pieces
            // passes 12. Game state is not set here; the named sub-skill takes over.
            CallAnotherSubSkill(afterSkill, x * 3);
        }
    }
}
