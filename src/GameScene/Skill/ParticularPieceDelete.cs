/*
 * Deletes randomly chosen pieces whose state is in TargetPiece. BeginAction filters the board with
 * Chosen, sets the number to pick from targetType, picks that many with RandomSelect and flashes
 * them. ParticleAfter then destroys the picked cells and drops the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>指定されたパーツを削除する</summary>
	public class ParticularPieceDelete:SubSkill {
		/// <summary>
		/// Set in the inspector; an empty list makes Chosen reject every piece.
		/// </summary>
		[SerializeField] private List<PieceManager.PieceState> TargetPiece;
		
		[Space(15)]
		public  TargetType targetType;
		[HideInInspector] public int OriginPower;

		public  enum TargetType{
			EffectPower,
			All,
			Origin,
		}
		
		private int[] DeletePiece;
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool Chosen(Piece piece) {
			if (piece==null)				return false;
			if(!this.TargetPiece.Contains(piece.State))		return false;
			return true;
		}
		/// <summary>効果開始時に行う効果内容</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(Chosen);
			int num = EffectValue;
			// EffectPower keeps EffectValue, Origin takes OriginPower, and All uses the fixed
			// count 99.
			if (targetType == TargetType.Origin) {
				num = OriginPower;
			} else if (targetType == TargetType.All) {
				num = 99;
			}
			DeletePiece = RandomSelect(nomination, num);
			ParticlePlay(DeletePiece, ParticleType.flash);
		}
		
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<DeletePiece.Length; i++) {
				DestroyPiece(DeletePiece[i]);
			}
			
			PieceManager.action.DropPiece(0.38f);
		}
	}
}
