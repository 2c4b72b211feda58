/*
 * Board helpers shared by skill subclasses, all working on the static PieceManager.PieceMap array
 * indexed by cell. The ChangeState overloads turn a cell's piece into an arrow, bomb, rainbow or
 * another state, and pass 1 as the last argument in every call. GimmickToPiece rebuilds or spawns
 * a piece from piece data. CheckAttributePerfect and NumOfAttribute read the four
 * StageManager.SubSkill entries. The two state overloads and DestroyPiece skip empty cells, but
 * the type-only overload does not check for an empty cell.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public abstract class Skill : Grid
	{
		/// <summary>
		/// Every branch except rainbow forwards the given state with 1. Rainbow uses the
		/// three-argument call with PieceType.none.
		/// </summary>
		protected void ChangeState(int i, PieceManager.PieceState state)
		{
			if (PieceManager.PieceMap[i] == null)
			{
				return;
			}
			if (state == PieceManager.PieceState.arrowHorizontal)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowHorizontal, 1);
			}
			else if (state == PieceManager.PieceState.arrowVertical)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowVertical, 1);
			}
			else if (state == PieceManager.PieceState.bomb)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.bomb, 1);
			}
			else if (state == PieceManager.PieceState.rainbow)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.rainbow, PieceManager.PieceType.none, 1);
			}
			else
			{
				PieceManager.PieceMap[i].ChangeState(state, 1);
			}
		}

		/// <summary>
		/// Keeps the caller's type for every state except rainbow, which ignores type and is set
		/// with PieceType.none.
		/// </summary>
		protected void ChangeState(int i, PieceManager.PieceState state, PieceManager.PieceType type)
		{
			if (PieceManager.PieceMap[i] == null)
			{
				return;
			}
			if (state == PieceManager.PieceState.arrowHorizontal)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowHorizontal, type, 1);
			}
			else if (state == PieceManager.PieceState.arrowVertical)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowVertical, type, 1);
			}
			else if (state == PieceManager.PieceState.bomb)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.bomb, type, 1);
			}
			else if (state == PieceManager.PieceState.rainbow)
			{
				PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.rainbow, PieceManager.PieceType.none, 1);
			}
			else
			{
				PieceManager.PieceMap[i].ChangeState(state, type, 1);
			}
		}

		/// <summary>
		/// Recolours the piece unless it is a rainbow. The cell is read without a null check, so
		/// the caller must pass an occupied cell.
		/// </summary>
		protected void ChangeState(int i, PieceManager.PieceType type)
		{
			if (PieceManager.PieceMap[i].State != PieceManager.PieceState.rainbow)
			{
				PieceManager.PieceMap[i].ChangeState(type, 1);
			}
		}

		protected void GimmickToPiece(int i, int kind)
		{
			// Treats i as the pair (i / height, i % height). With width and height both 9, i = 20
			// gives (2, 2) and map index 2*9+2 = 20.
			Piece piece = PieceManager.PieceMap[i / Grid.height * Grid.width + i % Grid.height];
			// An existing piece is reconfigured from the data for kind. An empty cell gets a new
			// piece of that kind at the same pair.
			if (piece != null)
			{
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(kind), true, false);
			}
			else
			{
				PieceManager.action.PieceInstantiate(i / Grid.height, i % Grid.height, null, kind);
			}
		}

		/// <summary>
		/// Returns false at the first of the four entries that differs, so the result is true only
		/// when all four match.
		/// </summary>
		protected bool CheckAttributePerfect(StageManager.Aff attribute)
		{
			for (int i = 0; i < 4; i++)
			{
				if (StageManager.SubSkill[i].aff != attribute)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Counts matching entries among the four, so the result is 0 to 4.
		/// </summary>
		protected int NumOfAttribute(StageManager.Aff attribute)
		{
			int num = 0;
			for (int i = 0; i < 4; i++)
			{
				if (StageManager.SubSkill[i].aff == attribute)
				{
					num++;
				}
			}
			return num;
		}

		protected void DestroyPiece(int i)
		{
			if (PieceManager.PieceMap[i] != null)
			{
				// All four Destory flags are passed as false.
				PieceManager.PieceMap[i].Destory(false, false, false, false);
			}
		}
	}
}
