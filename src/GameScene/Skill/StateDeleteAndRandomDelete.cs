/*
 * Deletes random pieces in one configured state, then chains into "ran_del". Selection, particles
 * and raising work as in the base flow with Chosen. AfterAnimation deletes each pick still in the
 * state. For the sle state it also calls PieceAction on the piece's theOne. FinishSkill passes
 * three times x to "ran_del" and clears particles.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class StateDeleteAndRandomDelete : RandomSubSkill
    {
        public PieceManager.PieceState state;
        public bool powerfulHit;
        int j;
		

        public override bool Chosen(int i)
        {
            return ((PieceManager.PieceMap[i] != null) && PieceManager.PieceMap[i].State == state);
        }

        public override void Act(int i)
        {
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
            }
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                if (PieceManager.PieceMap[xs[i]].State == state)
                {
                    PieceManager.PieceMap[xs[i]].SkillDelete();
                    // PieceAction is called on theOne right after SkillDelete on the same piece.
                    if (state == PieceManager.PieceState.sle)
                    {
                        //スレイブは完了条件を満たす
						PieceManager.PieceMap[xs[i]].theOne.PieceAction();
                    }
                }
            }
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        public override void FinishSkill()
        {
			// Example: 4 picks give "ran_del" an effect value of 12.
			int n = x * 3;
			CallAnotherSubSkill("ran_del",n);
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
        }
    }
}
