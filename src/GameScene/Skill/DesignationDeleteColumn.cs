/*
 * Clears whole columns, one per chosen cell, and no two choices may fall in the same column.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDeleteColumn : DesignationDeleteShape
	{
		public override bool Chosen(int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap[num] != null && this.checktype(PieceManager.PieceMap[num].State) && this.check(chosen, i, num);
		}

		/// <summary>
		/// Counts columns holding at least one deletable piece, which is the most columns a
		/// selection can name.
		/// </summary>
		public override int MaxGettable()
		{
			int num = 0;
			for (int i = 0; i < Grid.width; i++)
			{
				for (int j = 0; j < Grid.height; j++)
				{
					if (PieceManager.PieceMap[i * Grid.height + j] != null && this.checktype(PieceManager.PieceMap[i * Grid.height + j].State))
					{
						num++;
						break;
					}
				}
			}
			return num++;
		}

		public override void Delete(int i, int j)
		{
			for (int k = 0; k < Grid.height; k++)
			{
				// Stages run backwards through the column: with Grid.height 8, row position 7 goes
				// at stage 0 and row position 0 at stage 7.
				this.DeletePiece[i / Grid.height * Grid.height + k] = Grid.height - k - 1;
			}
		}

		public override int SetParticleTime(int i)
		{
			return Grid.height;
		}

		/// <summary>
		/// Rejects num if any of the first i earlier choices shares its column, num / Grid.height.
		/// </summary>
		private bool check(int[] array, int i, int num)
		{
			for (int j = 0; j < i; j++)
			{
				if (num / Grid.height == array[j] / Grid.height)
				{
					return false;
				}
			}
			return true;
		}
	}
}
