/*
 * Abstract base for skills that apply an effect, where each subclass supplies ApplyEffect.
 * deletePiece is a shared test on a piece's state, and targetPieceMap is assigned through the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Assertions;

using static GameScene.Manager.PieceManager;
using Manager = GameScene.Manager;
using Object = GameScene.Object;

namespace GameScene.Skill
{
	public abstract class ApplyEffectGadget : Skill
	{
		[SerializeField]
		private TargetMapCreateGadget targetPieceMap = null;

		public abstract void ApplyEffect();

		#region コマンド判定

		/// <summary>
		/// piece stateが決められた配列に含まれているか
		/// </summary>
		/// <param name="piece"></param>
		/// <returns></returns>
		public bool deletePiece(Object.Piece piece)
		{
			if (piece == null) return false;
			// Returns true only for these seven states; null and every other PieceState return
			// false.
			return piece.State == PieceState.normal || piece.State == PieceState.arrowHorizontal || piece.State == PieceState.arrowVertical || piece.State == PieceState.bomb || piece.State == PieceState.rainbow
				|| piece.State == PieceState.eviPiece || piece.State == PieceState.dynaPiece;
		}
		#endregion コマンド判定

	}
}
