/*
 * Recolors randomly chosen pieces whose state and color both appear in the source lists.
 * BeginAction filters the board, picks EffectValue cells and flashes them. ParticleAfter recolors
 * each picked cell that still holds a piece to ConversionPieceColor, then runs RuleCheck on each
 * and drops the board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>指定されたパーツの色を変更する</summary>
	public class PieceColorChange: SubSkill {
		[SerializeField] private List<PieceManager.PieceType> SourcePieceColor;
		[SerializeField] private List<PieceManager.PieceState> SourcePieceState;
		[SerializeField] private PieceManager.PieceType ConversionPieceColor;
		private int[] ChangePiece;
		/// <summary>指定された数のパーツを選出、残った分はランダム</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(Chosen);
			int num = EffectValue;
			ChangePiece = RandomSelect(nomination, num);
			ParticlePlay(ChangePiece, ParticleType.flash);
		}
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool Chosen(Piece piece) {
			if (piece==null)				return false;
			// A piece passes only if both lists contain its value, so an empty list in either
			// rejects everything.
			if (!SourcePieceState.Contains(piece.state))		return false;
			if(!SourcePieceColor.Contains(piece.type))		return false;
			return true;
		}
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<ChangePiece.Length; i++) {
				Piece piece = PieceManager.PieceMap[ChangePiece[i]];
				// Cells emptied between selection and now are skipped.
				if(piece!=null) {
					this.ChangeState(ChangePiece[i],ConversionPieceColor);
				}
			}
			// Every recolor finishes before any RuleCheck, so each check runs against the full set
			// of new colors, not a half-changed board.
			for(int i=0; i<ChangePiece.Length; i++) {
				Piece piece = PieceManager.PieceMap[ChangePiece[i]];
				if(piece!=null) {
					piece.RuleCheck();
				}
			}
			PieceManager.action.DropPiece(0.38f);
		}
	}
}
