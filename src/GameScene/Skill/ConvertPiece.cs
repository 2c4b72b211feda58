/*
 * Turns a random set of pieces into one configured state. BeginAction runs Chosen through
 * NominationFiltering, lets RandomSelect pick EffectValue of the matches, stores them in
 * ChangePiece and flashes them. ParticleAfter then calls ChangeState with ForPieceState on each
 * piece still present and calls DropPiece(0.38f).
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;

namespace GameScene.Skill
{

	public class ConvertPiece : SubSkill
	{
		[SerializeField]
		private PieceManager.PieceState ForPieceState = PieceManager.PieceState.normal;

		[SerializeField]
		private List<PieceManager.PieceState> sourcePiece = null;

		int[] ChangePiece;
		
		#region スキル発動対象の条件

		public bool Chosen(Object.Piece piece)
		{
			if (piece == null) return false;
			// sourcePiece is serialized with a null default, so it must be filled in the Inspector
			// before this runs.
			return sourcePiece.Contains(piece.State);
		}

		#endregion スキル発動対象の条件

		#region 演技開始処理

		protected override void BeginAction()
		{

			int[] changeAblePieces = NominationFiltering(Chosen);
		    int changePieceNum = EffectValue;

		    ChangePiece = RandomSelect(changeAblePieces, changePieceNum);

			ParticlePlay(ChangePiece, ParticleType.flash);
        }

        #endregion 演技開始処理

        #region 演技終了後処理

        protected override  void ParticleAfter()
        {
	        for (int i = 0; i < ChangePiece.Length; ++i)
	        {
		        Object.Piece targetL = PieceManager.PieceMap[ChangePiece[i]];
		        if (targetL != null)
		        {
			        targetL.ChangeState(ForPieceState, 1);
		        }
	        }

            PieceManager.action.DropPiece(0.38f);
        }


        #endregion 演技終了後処理
    }
}
