/*
 * Turns chosen normal pieces into the piece kind named by SummonType. Hit particles play on them
 * and each one is lifted above the screen mask. Every piece still present is then re-classed
 * through ChooseClass, and the game returns to Playing.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;


namespace GameScene.Skill
{
	public class PieceSummon : RandomSubSkill
	{
		public PieceManager.SummonType SummonType;

		public override bool Chosen(int i)
		{
			// Cells whose index mod 9 is above 6 are excluded: i = 16 gives 7 and is rejected,
			// while i = 15 gives 6 and passes.
			int x_ = i % 9;

			if (x_ > 6)
				return false;

			if (PieceManager.PieceMap[i] == null)
				return false;
			
			return PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
		}

		public override void Act(int i)
		{
		    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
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
				Piece tmppiece = PieceManager.PieceMap[xs[i]];
				if (tmppiece)
					tmppiece.ChooseClass(tmppiece.Position, PieceDataManager.GetPieceData((int) SummonType), true, false);
			}

			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

	}
}
