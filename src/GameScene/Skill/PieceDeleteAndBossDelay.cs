/*
 * Chooses pieces in the configured state, plays hit particles on them and lifts each one above the
 * screen mask, then destroys them all, calls DropPiece and passes the number captured by GetNumber
 * to the "boss_delay" sub-skill.
 */
using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public class PieceDeleteAndBossDelay : RandomSubSkill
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
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		/// <summary>
		/// Keeps n for FinishSkill and returns it unchanged.
		/// </summary>
		public override int GetNumber(int n)
		{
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
		/// Leaves the game state alone, and if GetNumber never ran, _number is still 0 when it is
		/// passed on.
		/// </summary>
		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("boss_delay", _number);
		}

	}
}
