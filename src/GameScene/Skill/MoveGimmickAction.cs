/*
 * Hits every piece whose state matches the configured State, showing a normal or strong particle,
 * and runs SkillAction on each. The gimmicks are lifted above the mask one by one, lowered
 * together, acted on, and then the game returns to Playing with the mask hidden.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MoveGimmickAction : RandomSubSkill{

        /// <summary>
        /// The one state a cell must have to be chosen; it is set per instance.
        /// </summary>
        public PieceManager.PieceState State;

        /// <summary>
        /// When true, the powerfulhit particle is used in place of the plain hit.
        /// </summary>
        public bool powerfulHit=false;
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State;
        }
        public override void Act(int i)
        {
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
            }
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);
            for (int j = 0; j < x; j++)
            {
                // There is no null check, so a chosen cell that has emptied before this point
                // would throw.
                PieceManager.PieceMap[xs[j]].SkillAction();
            }
            FinishSkill();
        }
        /// <summary>
        /// Clears particles, sets the game state back to Playing and hides the mask, in that order.
        /// </summary>
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
}
