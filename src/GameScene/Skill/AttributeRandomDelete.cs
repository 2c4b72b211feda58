/*
 * Deletes randomly chosen pieces, with the count scaled by how many pieces of one attribute are on
 * the board. Act queues one hit particle per entry of xs, and they play one after another. As each
 * plays, AfterEachAnimation raises that piece above the mask. After the last one, AfterAnimation
 * destroys them all, drops the board and restores play.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeRandomDelete :RandomSubSkill
	{
        public StageManager.Aff attribute;
		public AttributeRandomDelete()
		{
		}


        #region SubSkillStep
        public override bool Chosen(int i)
        {
            return (PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowHorizontal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowVertical || PieceManager.PieceMap[i].State == PieceManager.PieceState.bomb || PieceManager.PieceMap[i].State == PieceManager.PieceState.rainbow||PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece));
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            // ParticleManager passes the batch index here; each batch holds one piece taken from
            // xs in order, so batch i is xs[i].
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override int GetNumber(int i)
        {
            // Example: i = 3 with 2 matching pieces gives 6; with no matching pieces the result is
            // 1, unless i is 0.
            if (i != 0 && NumOfAttribute(attribute) == 0)
            {
                return 1;
            }
            else
            {
                return i * (int)NumOfAttribute(attribute);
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
        #endregion SubSkillStep
    }
}
