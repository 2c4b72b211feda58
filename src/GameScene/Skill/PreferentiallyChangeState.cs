/*
 * Changes the state of a set number of pieces, drawing first from the preferred states and then
 * from TargetPiece. BeginAction picks from PreferentialTargetPiece. When RandomSelect reports a
 * positive count and TargetPiece is not empty, it picks that many more from TargetPiece.
 * ParticleAfter sets every picked cell that still holds a piece to ToState and calls DropPieceW.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>優先対象を先に選び、指定されたパーツの状態を変更する</summary>
	public class PreferentiallyChangeState: SubSkill {
		[SerializeField] public List<PieceManager.PieceState> PreferentialTargetPiece;
		[SerializeField] public List<PieceManager.PieceState> TargetPiece;
		
		[Space(15)]
		public PieceManager.PieceState ToState;
		
		[Space(15)]
		public  TargetType targetType;
		[HideInInspector] public int OriginTargetNumber;
		
		public enum TargetType{
			EffectPower,
			Origin,
		}
		
		private List<int> ChangePiece;
		/// <summary>指定された数のパーツを選出、残った分はランダム</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(PreferentialChosen);
			
			// Removes the preferred states from TargetPiece so the second pass cannot pick a
			// preferred piece again; this edits the serialized list itself, so the removal stays
			// for later uses of this component.
			TargetPiece.RemoveAll(i => PreferentialTargetPiece.Contains(i));
			
			int num = EffectValue;
			if (targetType == TargetType.Origin) {
				num = OriginTargetNumber;
			}
			int count;
			ChangePiece = new List<int>(RandomSelect(nomination, num, out count));
			// e.g. num 5 with count 2 requests 2 further cells from the second pool and appends
			// them after the preferred ones.
			if (count > 0 && TargetPiece.Count!=0) {
				nomination = NominationFiltering(SecondChosen);
				ChangePiece.AddRange(RandomSelect(nomination, count));
			}
			
			ParticlePlay(ChangePiece.ToArray(), ParticleType.flash);
		}
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool PreferentialChosen(Piece piece) {
			if (piece==null)				return false;
			if(!PreferentialTargetPiece.Contains(piece.State))		return false;
			return true;
		}
		
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool SecondChosen(Piece piece) {
			if (piece==null)				return false;
			if(!TargetPiece.Contains(piece.State))		return false;
			return true;
		}
		
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<ChangePiece.Count; i++) {
				Piece piece = PieceManager.PieceMap[ChangePiece[i]];
				if(piece!=null) {
					piece.ChangeState(ToState,1);
				}
			}
			PieceManager.action.DropPieceW();
		}
	}
}
