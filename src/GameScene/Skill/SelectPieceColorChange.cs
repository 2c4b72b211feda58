/*
 * Recolors pieces the player designates. AdditionalSelectConditions allows only pieces of a source
 * color to be selected. ProcessToTarget recolors each target that still holds a piece to
 * ConversionPieceColor, then runs RuleCheck over them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>選択されたパーツの色を変更する</summary>
	public class SelectPieceColorChange:DesignationSubSkill {
		[SerializeField] private List<PieceManager.PieceType> SourcePieceColor;
		[SerializeField] private PieceManager.PieceType ConversionPieceColor;
		
		/// <summary>選択パーツの設定、ソースパーツカラーに該当していたらtrue</summary>
		protected override bool AdditionalSelectConditions(Piece piece, int position) {
			return this.SourcePieceColor.Contains(piece.type);
		}
		/// <summary>対象のパーツを処理する処理</summary>
		protected override void ProcessToTarget(int[] target) {
			for(int i=0; i<target.Length; i++) {
				Piece piece = PieceManager.PieceMap[target[i]];
				if(piece!=null) {
					this.ChangeState(target[i],ConversionPieceColor);
				}
			}

			// Checks start only after every target is recolored, so each sees the finished set of
			// new colors.
			for(int i=0; i<target.Length; i++) {
				Piece piece = PieceManager.PieceMap[target[i]];
				if(piece!=null) {
					piece.RuleCheck();
				}
			}
		}
	}
}
