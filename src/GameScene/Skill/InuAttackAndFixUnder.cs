/*
 * Hits pieces in the cell state with a normal or a strong particle and runs SkillAction on each.
 * It then chains into the "under_delete" sub-skill with 1. It does not reset the game state or
 * hide the mask itself; FinishSkill only clears particles and passes control on.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class InuAttackAndFixUnder : RandomSubSkill
    {
        /// <summary>
        /// Picks the powerfulhit particle over the plain hit for every target.
        /// </summary>
        public bool powerfulHit=false;
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.cell;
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
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            // This PieceDown overload receives the chosen cells and their count, unlike the bare
            // call used by some sibling skills.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs,x);
            for (int j = 0; j < x; j++)
            {
                PieceManager.PieceMap[xs[j]].SkillAction();
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // The chained sub-skill runs after this skill's own particles are gone.
            CallAnotherSubSkill("under_delete",1);
        }
    }
}
