/*
 * Deletes randomly chosen pieces of the listed colors. BeginAction filters the board by color,
 * picks EffectValue cells and flashes them, and ParticleAfter destroys those cells and drops the
 * board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>指定されたカラーのパーツを削除する</summary>
	public class PieceColorDelete: SubSkill {
		[SerializeField] private List<PieceManager.PieceType> TargetPieceColor;

		/// <summary>
		/// Cells picked in BeginAction; ParticleAfter destroys them.
		/// </summary>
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
			if(!TargetPieceColor.Contains(piece.type))		return false;
			return true;
		}
		
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<ChangePiece.Length; i++) {
				DestroyPiece(ChangePiece[i]);
			}
			PieceManager.action.DropPiece(0.38f);
		}
	}
}
