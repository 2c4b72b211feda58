/*
 * Lets the player pick pieces, plays a hit particle on all picks at once, then destroys each pick
 * with its left, right, upper and lower neighbours before dropping pieces and resuming play.
 * Chosen and MaxGettable share one piece-state test, and AfterChoose stores the picks that
 * AfterAnimation reads.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	/// <summary>
	/// Clears each tapped tile and its neighbours in one step after a simultaneous hit effect.
	/// </summary>
	public class DesignationDeleteCrossSmall : SubSkillNeedInput
	{
		public override bool Chosen(int num, int i, int[] chosen)
		{
			// An empty cell can never be picked.
			if (PieceManager.PieceMap[num] == null)
			{
				return false;
			}
			PieceManager.PieceState state = PieceManager.PieceMap[num].State;
			// Keep this state list identical to the one in MaxGettable.
			return state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece;
		}

		public override int MaxGettable()
		{
			int num = 0;
			// Counts occupied cells that pass the same test as Chosen.
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (PieceManager.PieceMap[i] != null)
				{
					PieceManager.PieceState state = PieceManager.PieceMap[i].State;
					if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
					{
						num++;
					}
				}
			}
			return num;
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			this.xs = chosen;
			this.n = num;
			// Passes this skill to the particle call, with the picks stored above for
			// AfterAnimation.
			SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(this.xs, num, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			// Destruction follows the mask lowering, and the drop comes only after all the
			// destructions.
			for (int i = 0; i < this.n; i++)
			{
				base.DestroyPiece(this.xs[i]);
				// The % 9 tests stop the cross wrapping across rows: for 17, 17 % 9 is 8, so 18 is
				// spared.
				if (this.xs[i] + 1 < 80 && this.xs[i] % 9 != 8)
				{
					base.DestroyPiece(this.xs[i] + 1);
				}
				if (this.xs[i] - 1 >= 0 && this.xs[i] % 9 != 0)
				{
					base.DestroyPiece(this.xs[i] - 1);
				}
				// One row is 9 cells, so ±9 are the cells above and below.
				if (this.xs[i] + 9 < 80)
				{
					base.DestroyPiece(this.xs[i] + 9);
				}
				if (this.xs[i] - 9 >= 0)
				{
					base.DestroyPiece(this.xs[i] - 9);
				}
			}
			// One drop, after every destruction.
			PieceManager.action.DropPiece(0.38f);
			this.FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

		private int[] xs;

		private int n;
	}
}
