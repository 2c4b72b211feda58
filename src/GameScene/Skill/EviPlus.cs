/*
 * Turns the normal pieces held in xs into eviPiece pieces. Act raises them all above the mask and
 * starts one jump animation handed this skill. AfterAnimation then converts each piece, drops
 * pieces and finishes.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class EviPlus: RandomSubSkill
	{
		public EviPlus()
		{
		}

		public override bool Chosen (int i)
		{
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].State == PieceManager.PieceState.normal;
		}

		public override void Act (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);
			SkillAnimationmanager.GetComponent<AnimationManager> ().PieceJump (xs, x, this);

		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for(int i=0; i<x; i++){
				// Range(0, 3) plus one gives 1, 2 or 3 as the third ChangeState argument, while
				// the piece keeps its own Type.
				int j = UnityEngine.Random.Range (0, 3);
				PieceManager.PieceMap [xs [i]].ChangeState ( PieceManager.PieceState.eviPiece, PieceManager.PieceMap[xs[i]].Type, j + 1);
			}
			PieceManager.action.DropPiece(0.38f);
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
