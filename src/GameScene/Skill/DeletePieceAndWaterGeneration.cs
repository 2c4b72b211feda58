/*
 * Destroys up to twice the requested number of random eligible pieces together and drops pieces
 * into the gaps. It then hands over to the water_generate sub-skill with the requested number.
 * Action doubles the amount, collects eligible cells, samples distinct ones into xs and plays all
 * particles at once. AfterEachAnimation lifts each cell above the mask, and AfterAnimation
 * destroys them.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class DeletePieceAndWaterGeneration : SubSkill
    {
		protected int x;

		protected int l;

		protected int[] xs = new int[Grid.width * Grid.height];

		public override void Action(int num)
        {
			// For example, num = 3 becomes 6. With 10 eligible cells six are chosen and l is 3;
			// with 4 eligible cells all four are chosen.
			num *= 2;
			int[] array = new int[Grid.width * Grid.height];
			int num2 = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++)
            {
				if (Chosen(i))
                {
					array[num2] = i;
					num2++;
				}
			}
			x = num2;
			int num3;
			// GetNumber is virtual, so a subclass can change the cap; the base version returns its
			// argument unchanged.
			if (num2 <= GetNumber(num))
            {
				num3 = num2;
			}
			else
            {
				num3 = GetNumber(num);
			}
			int[] array2 = new int[num3];
			if (num3 == 0 || num == 0)
            {
				FinishSkill();
				return;
			}
			for (int j = 0; j < num3; j++)
            {
				int num4;
				// Draws again until the index is unused among the first j picks. This ends because
				// there are at least num3 eligible cells.
				do
                {
					num4 = UnityEngine.Random.Range(0, num2);
				}
				while (!check(array2, num4, j));
				xs[j] = array[num4];
				array2[j] = num4;
			}
			x = num3;
			l = num / 2;
			Act(num);
		}

		private bool Chosen(int i)
        {
			Piece piece = PieceManager.PieceMap[i];
			if (piece == null)
            {
				return false;
			}
			PieceManager.PieceState state = piece.State;
			return state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece || state == PieceManager.PieceState.dyna;
		}

		private void Act(int i)
        {
			SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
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
			PieceManager.action.DropPiece(0.38f);
			FinishSkill();
		}

		public override void FinishSkill()
        {
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			// l carries the amount from before doubling, so the follow-up sees the requested
			// count.
			CallAnotherSubSkill("water_generate", l);
		}

		public virtual int GetNumber(int n)
        {
			return n;
		}

		private bool check(int[] array, int num, int i)
        {
			for (int j = 0; j < i; j++)
            {
				if (num == array[j])
                {
					return false;
				}
			}
			return true;
		}
	}
}
