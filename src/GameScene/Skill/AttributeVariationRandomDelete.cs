/*
 * Deletes randomly chosen pieces, with the count scaled by how many different attributes are
 * present on the board. Act queues one hit particle per entry of xs, and each raises its piece
 * above the mask as it plays. After the last one, AfterAnimation destroys the pieces, drops the
 * board and restores play. Dyna pieces qualify alongside the six other states.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeVariationRandomDelete :RandomSubSkill
	{
		public AttributeVariationRandomDelete()
		{
		}


        #region SubSkillStep
        public override bool Chosen(int i)
        {
           return (PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowHorizontal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowVertical || PieceManager.PieceMap[i].State == PieceManager.PieceState.bomb || PieceManager.PieceMap[i].State == PieceManager.PieceState.rainbow||PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece||PieceManager.PieceMap[i].State == PieceManager.PieceState.dyna));
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            // The index given is the batch index from ParticleManager, which equals the position
            // in xs.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override int GetNumber(int i)
        {
            int num=0;
            // Attribute values 1 to 7 are tested; value 0 is not counted. With pieces of three
            // attributes present and i = 2 the result is 6; with none present it is 0.
            for(int j=1;j<8;j++)
            {
                if(NumOfAttribute((StageManager.Aff)j)>0)
                {
                    num++;
                }
            }
            return i * num;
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
