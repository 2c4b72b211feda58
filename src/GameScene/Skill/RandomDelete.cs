/*
 * Destroys random pieces. A piece in the normal state or in one of six special states can be
 * chosen. Hit particles play and each piece is lifted above the mask, then all of them are
 * destroyed, DropPiece runs and the game returns to Playing.
 */
using GameScene.Manager;
using GameScene.Object;


namespace GameScene.Skill
{
	using UnityEngine;

	public class RandomDelete : RandomSubSkill
	{
		public override bool Chosen (int i)
		{
			if (PieceManager.PieceMap [i] == null)
				return false;
			
			// Cells with no piece, or whose state is not listed here, are never chosen.
			return PieceManager.PieceMap [i].State == PieceManager.PieceState.normal ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.arrowHorizontal ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.arrowVertical ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.bomb ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.rainbow ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.eviPiece ||
					PieceManager.PieceMap [i].State == PieceManager.PieceState.dyna;
		}

		public override void Act (int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation ()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++) {
				DestroyPiece (xs [i]);
			}

			// Called once after every chosen piece is destroyed, not once per piece.
			PieceManager.action.DropPiece (.38f);

			FinishSkill ();
		}

		public override void FinishSkill ()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
		}

	}
}
