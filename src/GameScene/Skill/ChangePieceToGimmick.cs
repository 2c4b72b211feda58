/*
 * Converts pieces of one colour type into the gimmick named by SummonType. Unlike the
 * RandomSubSkill classes, it does its own selection: it collects matching cells, picks
 * min(matches, GetNumber(num)) of them at random without repeats, and plays all particles at once.
 * AfterAnimation rebuilds each piece with ChooseClass and drops the board, and FinishSkill always
 * chains "aoyama_change" with l = num * 3.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class ChangePieceToGimmick : SubSkill
	{
		public PieceManager.PieceType type;
		public PieceManager.SummonType SummonType;

		protected int x;

		protected int l;

		protected int[] xs = new int[Grid.width * Grid.height];

		public override void Action(int num)
		{
			int[] array2 = new int[Grid.width * Grid.height];
			int num2 = 0;
			for (int num3 = 0; num3 < Grid.width * Grid.height; num3++)
			{
				if (Chosen(num3))
				{
					array2[num2] = num3;
					num2++;
				}
			}
			x = num2;
			int num4;
			// num4 is the smaller of the match count and the request; 5 matches with num = 2 gives
			// num4 = 2.
			if (num2 <= GetNumber(num))
			{
				num4 = num2;
			}
			else
			{
				num4 = GetNumber(num);
			}
			int[] array = new int[num4];
			// With nothing to convert or a zero request, the animation is skipped, but
			// "aoyama_change" is still called with num * 3.
			if (num4 == 0 || num == 0)
			{
				l = num * 3;
				FinishSkill();
				return;
			}
			int num5 = 0;
			int num6;
			// Rejection sampling over indexes into array2. It always ends because num4 never
			// exceeds num2, so an unused index remains.
			do
			{
				num6 = Random.Range(0, num2);
			}
			while (!check(array, num6, num5));
			xs[num5] = array2[num6];
			array[num5] = num6;
			num5++;
			while (num5 < num4)
			{
				do
				{
					num6 = Random.Range(0, num2);
				}
				while (!check(array, num6, num5));
				xs[num5] = array2[num6];
				array[num5] = num6;
				num5++;
			}
			x = num4;
			// l is three times the requested count (num = 2 gives 6) and is passed on when the
			// skill ends.
			l = num * 3;
			Act(num);
		}

		private bool Chosen(int i)
		{
			Piece piece = PieceManager.PieceMap[i];
			return piece != null && piece.Type == type;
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
				Piece piece = PieceManager.PieceMap[xs[i]];
				if ((bool)piece)
				{
					piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)SummonType), false, false);
				}
			}
			PieceManager.action.DropPiece(0.38f);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("aoyama_change", l);
		}

		public virtual int GetNumber(int n)
		{
			return n;
		}

		/// <summary>
		/// Returns false if num is already among the first i picks.
		/// </summary>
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
