/*
 * Clears whole rows, meaning every cell that shares i % Grid.height across all columns, and no two
 * choices may share a row.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDeleteRow : DesignationDeleteShape
	{
		public override bool Chosen(int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap[num] != null && this.checktype(PieceManager.PieceMap[num].State) && this.check(chosen, i, num);
		}

		/// <summary>
		/// Counts row positions holding at least one deletable piece.
		/// </summary>
		public override int MaxGettable()
		{
			int num = 0;
			for (int i = 0; i < Grid.height; i++)
			{
				for (int j = 0; j < Grid.width; j++)
				{
					if (PieceManager.PieceMap[j * Grid.height + i] != null && this.checktype(PieceManager.PieceMap[j * Grid.height + i].State))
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
			for (int k = 0; k < Grid.width; k++)
			{
				// Column k gets stage k, so the deletion sweeps from column 0 to column Grid.width
				// - 1.
				this.DeletePiece[i % Grid.height + k * Grid.height] = k;
			}
		}

		public override int SetParticleTime(int i)
		{
			return Grid.width;
		}

		/// <summary>
		/// Rejects num when one of the first i choices has the same row position.
		/// </summary>
		private bool check(int[] array, int i, int num)
		{
			for (int j = 0; j < i; j++)
			{
				if (num % Grid.height == array[j] % Grid.height)
				{
					return false;
				}
			}
			return true;
		}
	}
}
