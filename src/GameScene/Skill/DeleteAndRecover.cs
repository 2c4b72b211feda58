/*
 * Removes randomly chosen pieces in the configured State. It then hands over to the turn_recov
 * sub-skill with the amount that was originally requested.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class DeleteAndRecover : RandomSubSkill
    {
		private int j;

		public PieceManager.PieceState State;

		private void Start()
		{
			// Preloads particle 35 when the component starts.
			PieceManager.action.LoadParticle(35);
		}

		public override bool Chosen(int i)
        {
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state
				== State;
		}

		public override void Act(int i)
        {
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override int GetNumber(int n)
        {
			// Remembers the requested amount for FinishSkill while returning twice that amount;
			// for n = 3 the result is 6 and j stays 3.
			j = n;
			return 2 * n;
		}

		public override void AfterEachAnimation(int i)
        {
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
        {
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
			for (int i = 0; i < x; i++)
            {
				Piece piece = PieceManager.PieceMap[xs[i]];
				// Empty cells are skipped rather than dereferenced.
				if (piece != null)
                {
					piece.SkillDelete();
				}
			}
			FinishSkill();
		}

		public override void FinishSkill()
        {
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("turn_recov", j);
		}
	}
}
