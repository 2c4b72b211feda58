/*
 * Deletes randomly chosen pieces, where the count is a percentage of the pieces of one attribute
 * on the board. Dyna pieces also qualify, alongside the six other states. The queued hit particles
 * play one at a time, and each raises its piece above the mask. The final callback destroys the
 * pieces, drops the board and restores play.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeRandomDeleteParcent :RandomSubSkill
	{
        public StageManager.Aff attribute;
		public AttributeRandomDeleteParcent()
		{
		}


        #region SubSkillStep
        public override bool Chosen(int i)
        {
            return (PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowHorizontal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowVertical || PieceManager.PieceMap[i].State == PieceManager.PieceState.bomb || PieceManager.PieceMap[i].State == PieceManager.PieceState.rainbow || PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece||PieceManager.PieceMap[i].State == PieceManager.PieceState.dyna));
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override int GetNumber(int i)
        {
            if (i != 0 && NumOfAttribute(attribute) == 0)
            {
                // With no matching pieces the result is 0 here, where the plain count variant
                // returns 1.
                return 0;
            }
            else
            {
                // i is read as a percent. i = 50 with 7 matching pieces gives 3.5, floored to 3. i
                // = 10 with 5 gives 0.5, floored to 0, so small rates on few pieces delete
                // nothing.
                float rate = i * 0.01f;
                return (int)Mathf.Floor(rate * (int)NumOfAttribute(attribute));
            }
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                DestroyPiece(xs[i]);
            }
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
             GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
        #endregion SubSkillStep
}
