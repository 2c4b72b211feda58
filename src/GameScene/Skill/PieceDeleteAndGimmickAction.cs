/*
 * Chooses pieces whose type equals either type or type2, plays hit particles and lifts each above
 * the screen mask, then destroys them, calls DropPiece and passes the number from GetNumber to the
 * "gimmick_action" sub-skill.
 */
using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public class PieceDeleteAndGimmickAction : RandomSubSkill
	{
		private int _number;

		public PieceManager.PieceType type;
		public PieceManager.PieceType type2;

		private void Start()
		{
			PieceManager.action.LoadParticle(35);
		}

		/// <summary>
		/// Matches on Type, not State, so special pieces of either type qualify too; setting both
		/// fields to the same value matches a single type.
		/// </summary>
		public override bool Chosen(int i)
		{
			if (PieceManager.PieceMap[i] == null)
				return false;
			
			return (PieceManager.PieceMap[i].Type == type || PieceManager.PieceMap[i].Type == type2);
		}

		public override void Act(int i)
		{
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		/// <summary>
		/// Stores n for FinishSkill.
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

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("gimmick_action", _number);
		}

	}
}
