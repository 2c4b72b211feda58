/*
 * Chooses pieces in the configured state, plays hit particles and lifts each above the screen
 * mask, then destroys them, calls DropPiece and passes the number from GetNumber to the
 * "crack_rec" sub-skill.
 */
using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public class PieceDeleteAndGimmickDelete : RandomSubSkill
	{
		private int _number;

		public PieceManager.PieceState state;

		private void Start()
		{
			PieceManager.action.LoadParticle(35);
		}

		public override bool Chosen(int i)
		{
			if (PieceManager.PieceMap[i] == null)
				return false;
			
			return PieceManager.PieceMap[i].State == state;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x, this, ParticleManager.SkillParticle.hit);
		}

		public override int GetNumber(int n)
		{
			// Keeps n unchanged for FinishSkill; it stays 0 if this is never called.
			_number = n;
			return _number;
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
				DestroyPiece(xs[i]);
			}

			PieceManager.action.DropPiece(.38f);

			FinishSkill();
		}

		/// <summary>
		/// Clears particles before calling the next sub-skill, and does not set the game state.
		/// </summary>
		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("crack_rec", _number);
		}

	}
}
