/*
 * Destroys up to three times the requested number of random eligible pieces at once, sets
 * MoveCount to minus the requested number, drops pieces and returns to play. Action triples the
 * amount, gathers eligible cells, samples distinct ones into xs and starts the particles for all
 * of them together. AfterEachAnimation lifts each cell, and AfterAnimation carries out the
 * removal.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class DeletePieceAndGenerateWater : SubSkill
	{
		protected int x;

		protected int l;

		protected int[] xs = new int[Grid.width * Grid.height];

		public override void Action(int num)
		{
			// For example, num = 2 becomes 6. With 20 eligible cells six are picked and l ends as
			// 2; with 4 eligible cells all four are picked.
			num *= 3;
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
			if (num2 <= GetNumber(num))
			{
				num3 = num2;
			}
			else
			{
				num3 = GetNumber(num);
			}
			int[] array2 = new int[num3];
			// With nothing eligible or a zero amount, the skill ends before any particle plays.
			if (num3 == 0 || num == 0)
			{
				FinishSkill();
				return;
			}
			for (int j = 0; j < num3; j++)
			{
				int num4;
				// Redraws until the index is not among the first j already taken. The loop ends
				// because num3 never exceeds the eligible count num2.
				do
				{
					num4 = UnityEngine.Random.Range(0, num2);
				}
				while (!check(array2, num4, j));
				xs[j] = array[num4];
				array2[j] = num4;
			}
			x = num3;
			l = num / 3;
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
			// Assigns the negated requested amount, for example -2 for num = 2.
			GameManager.action.MoveCount = -l;
			PieceManager.action.DropPiece(0.38f);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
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
