/*
 * Runs the same hit and SkillAction sequence as the plain gimmick action on cells in State. It
 * lifts the pieces with PieceUp rather than MoveGimmickUp, and at the end chains into
 * "create_present" with koukachi instead of returning to Playing itself.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MoveGimmickActionAndPresent : RandomSubSkill{

        /// <summary>
        /// The state a cell must have to be picked.
        /// </summary>
        public PieceManager.PieceState State;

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
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            // Lowers exactly the chosen cells, by passing xs and x to PieceDown.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs,x);
            for (int j = 0; j < x; j++)
            {
                // Every chosen cell must still be occupied, because there is no null check here.
                PieceManager.PieceMap[xs[j]].SkillAction();
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // The game state and the mask are left for the chained present skill to handle.
            CallAnotherSubSkill("create_present", koukachi);
        }
    }
}
