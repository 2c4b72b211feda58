/*
 * Deletes whole columns the player designates, allowing one selection per column. During
 * selection, AdditionalConditions and AdditionalSelectConditions track seen and selected columns
 * and refuse a second piece in a used column, and UnSelect frees the column again.
 * TargetParticlePlay then switches AdditionalThrough on, turns each selected column into one wave
 * per row, and records the accepted cells in DeletePiece for ProcessToTarget to destroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>選択されたパーツの列のパーツを削除する</summary>
	public class SelectPieceDeleteVertical:DesignationSubSkill {
		private bool AdditionalThrough;
		/// <summary>
		/// Columns already seen by AdditionalConditions.
		/// </summary>
		private List<int> NominationColumn = new List<int>();
		/// <summary>
		/// Columns the player currently has selected, in selection order; TargetParticlePlay reads
		/// them to build the waves.
		/// </summary>
		private List<int> TargetColumn=new List<int>();
		private List<int> DeletePiece = new List<int>();
		/// <summary>追加の選出条件、AdditionalThroughがfalseの場合、記録済みの列と重複していればfalse、重複していなければ列を記録してtrue</summary>
		protected override bool AdditionalConditions(Piece piece, int position) {
			// Once AdditionalThrough is set this check returns true for every cell, so a recorded
			// column no longer blocks.
			if (this.AdditionalThrough) {
				return true;
			}
			// Cells are stored column by column; e.g. if Grid.height were 9, position 22 is column
			// 2.
			int column = position / Grid.height;
			if (this.NominationColumn.Contains(column))
			{
				return false;
			}
			this.NominationColumn.Add(column);
			return true;
		}
		/// <summary>状態の初期化</summary>
		protected override void Initialize() {
			this.NominationColumn = new List<int>();
			this.TargetColumn = new List<int>();
			this.AdditionalThrough = false;
			this.DeletePiece = new List<int>();
		}
		/// <summary>追加の選択条件、AdditionalThroughがfalseの場合、選択済みの列と重複していればfalse、重複していなければ列を記録してtrue</summary>
		protected override bool AdditionalSelectConditions(Piece piece, int position) {
			if (this.AdditionalThrough) {
				return true;
			}
			int column = position / Grid.height;
			if (this.TargetColumn.Contains(column))
			{
				return false;
			}
			TargetColumn.Add(column);
			return true;
		}
		/// <summary>選択解除時に、その列を選択済みの列から除く</summary>
		protected override void UnSelect(int position) {
			int column = position / Grid.height;
			// Remove drops one entry and does nothing if the column is absent;
			// AdditionalSelectConditions keeps at most one entry per column.
			TargetColumn.Remove(column);
		}
		/// <summary>選択された列を演出する処理</summary>
		protected override void TargetParticlePlay(int[] target) {
			int[][] particle = new int[Grid.height][];
			// Set before the loop so both column checks stop refusing cells from here on.
			this.AdditionalThrough = true;
			for (int i = 0; i < Grid.height; i++) {
				List<int> list = new List<int>();
				for (int j = 0; j < this.TargetColumn.Count; j++) {
					// Wave 0 takes row Grid.height-1 of every selected column, and wave
					// Grid.height-1 takes row 0.
					int id = this.TargetColumn[j] * Grid.height + (Grid.height - 1 - i);
					Piece piece = PieceManager.PieceMap[id];
					if (Chosen(piece,id))
					{
						list.Add(id);
						this.DeletePiece.Add(id);
				}
				}
				particle[i] = list.ToArray();
			}
			ParticlePlay(particle, Grid.height);
		}
		/// <summary>対象のパーツを処理する処理</summary>
		protected override void ProcessToTarget(int[] target) {
			// Uses DeletePiece, not target, so TargetParticlePlay must have run first.
			for (int i = 0; i < DeletePiece.Count; i++) {
				this.DestroyPiece(DeletePiece[i]);
			}
		}
	}
}
