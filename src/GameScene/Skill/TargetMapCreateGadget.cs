/*
 * Abstract gadget that builds a target map; subclasses implement Targeting and can share
 * deletePiece.
 */
using GameScene.Object;

using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public abstract class TargetMapCreateGadget
	{
		[HideInInspector]
		public int[] TargetPieceMap;
		
		public abstract void Targeting ();
		
		#region Share Method
		/// <summary>
		/// True only for a non-null piece in the normal state or in one of six special states.
		/// </summary>
		public bool deletePiece (Piece piece)
		{
			if (piece == null)
				return false;
			
			return 
				piece.State == PieceManager.PieceState.normal ||
					piece.State == PieceManager.PieceState.arrowHorizontal ||
					piece.State == PieceManager.PieceState.arrowVertical ||
					piece.State == PieceManager.PieceState.bomb ||
					piece.State == PieceManager.PieceState.rainbow ||
					piece.State == PieceManager.PieceState.eviPiece ||
					piece.State == PieceManager.PieceState.dynaPiece;
		}
		#endregion
	}
}
