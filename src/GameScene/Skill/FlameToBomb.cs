/*
 * Turns the flame-state cells held in xs into pieces. Act plays hit particles, and
 * AfterEachAnimation replaces each finished cell with a piece of type 19 to 22 and raises it above
 * the mask. AfterAnimation lowers the mask, rule-checks every converted cell and finishes.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class FlameToBomb: RandomSubSkill
	{
		public FlameToBomb()
		{
		}

		public override bool Chosen (int i)
		{
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].state == PieceManager.PieceState.flame;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			// Range(0, 4) gives 0 to 3, so the type is 19, 20, 21 or 22.
			GimmickToPiece (xs [i], 19 + UnityEngine.Random.Range (0, 4));
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for(int i=0; i<x; i++){
				// Cells left empty are skipped before RuleCheck.
				if (PieceManager.PieceMap [xs [i]] != null) {
					PieceManager.PieceMap [xs [i]].RuleCheck ();
				}
			}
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
