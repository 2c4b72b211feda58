/*
 * Turns randomly chosen pieces of the listed states into a random special piece. BeginAction
 * filters by sourcePiece, picks EffectValue cells and flashes them. ParticleAfter passes each
 * picked piece to PieceChange, which rolls one of ten outcomes, and then drops the board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>指定されたパーツをランダムな特殊パーツに変える</summary>
	public class Present2: SubSkill {
		[SerializeField] private List<PieceManager.PieceState> sourcePiece;
		private int[] ChangePiece;
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool Chosen(Piece piece) {
			if (piece==null)				return false;
			if(!sourcePiece.Contains(piece.State))		return false;
			return true;
		}
		
		/// <summary>効果開始時に行う効果内容</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(Chosen);
			int num = EffectValue;
			ChangePiece = RandomSelect(nomination, num);
			ParticlePlay(ChangePiece, ParticleType.flash);
		}
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<ChangePiece.Length; i++) {
				// PieceChange uses the piece directly, so each picked cell is expected to still
				// hold a piece here.
				PieceChange(PieceManager.PieceMap[ChangePiece[i]]);
			}
			PieceManager.action.DropPiece(0.38f);
		}
		private void PieceChange(Piece piece) {
			// Range(0, 20) yields 0..19, so each branch's chance is its width over 20: eviPiece
			// levels 1, 2 and 3 get 1, 2 and 3 in 20; horizontal arrow, vertical arrow and bomb
			// get 2 each; rainbow gets 1; piece data 61, 62 and 63 get 2, 3 and 2.
			int j=UnityEngine.Random.Range(0, 20);
			if(j < 1) {
				// The eviPiece results keep the piece's current type.
				piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type,1);
			}else if(j < 3) {
				piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type,2);
			}else if(j < 6) {
				piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type,3);
			}else if(j < 8) {
				piece.ChangeState(PieceManager.PieceState.arrowHorizontal, 1);
			}else if(j < 10) {
				piece.ChangeState(PieceManager.PieceState.arrowVertical, 1);
			}else if(j < 12) {
				piece.ChangeState(PieceManager.PieceState.bomb, 1);
			}else if(j < 13) {
				piece.ChangeState(PieceManager.PieceState.rainbow, 1);
			}else if(j < 15) {
				// These rebuild the piece at its own position from the given piece data instead of
				// changing its state.
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(61), false, false);
			}else if(j < 18) {
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(62), false, false);
			}else {
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(63), false, false);
			}
		}
	}
}
