/*
 * Deletes a set number of pieces, drawing first from the preferred states and then from
 * TargetPiece. BeginAction picks from PreferentialTargetPiece, and when RandomSelect reports a
 * positive count it picks that many more from TargetPiece. ParticleAfter calls SkillDelete on each
 * picked cell that still holds a piece and then calls DropPieceW.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>優先対象を先に選び、指定されたパーツを削除する</summary>
	public class PreferentiallyParticularGimmickPieceDelete: SubSkill {
		[SerializeField] public List<PieceManager.PieceState> PreferentialTargetPiece;
		[SerializeField] public List<PieceManager.PieceState> TargetPiece;
		
		[Space(15)]
		public  TargetType targetType;
		[HideInInspector] public int OriginTargetNumber;
		
		
		public  enum TargetType{
			EffectPower,
			Origin,
		}
		
		private List<int> DeletePiece;
		/// <summary>指定された数のパーツを選出、残った分はランダム</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(PreferentialChosen);
			int num = EffectValue;
			
			// Takes the preferred states out of TargetPiece so a preferred piece is not picked
			// twice; the serialized list itself is changed and stays changed for later uses.
			TargetPiece.RemoveAll(i => PreferentialTargetPiece.Contains(i));
			
			if (targetType == TargetType.Origin) {
				num = OriginTargetNumber;
			}
			int count;
			DeletePiece = new List<int>(RandomSelect(nomination, num, out count));
			// This pass runs even when TargetPiece is now empty; SecondChosen then accepts
			// nothing.
			if(count > 0) {
				nomination = NominationFiltering(SecondChosen);
				DeletePiece.AddRange(RandomSelect(nomination, count));
			}
			
			ParticlePlay(DeletePiece.ToArray(), ParticleType.flash);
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
			for(int i=0; i<DeletePiece.Count; i++) {
				Piece piece = PieceManager.PieceMap[DeletePiece[i]];
				if(piece!=null) {
					// Deletion goes through the piece's own SkillDelete instead of the base
					// DestroyPiece.
					piece.SkillDelete();
				}
			}
			PieceManager.action.DropPieceW();
		}
	}
}
