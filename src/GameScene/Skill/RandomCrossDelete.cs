/*
 * Deletes target-state pieces along randomly drawn rows and columns, with a wave number per cell
 * that staggers the particles. BeginAction starts RelayPiece with every cell unstamped. RowChosen
 * and ColumnChosen each collect one candidate line per line holding a target piece, RandomSelect
 * draws from those lists, and wave numbers are stamped along each drawn line.
 * ForParticleListCreate then groups the cells by wave and fills DeletePiece, which ParticleAfter
 * destroys before dropping the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>ランダムに選んだ行と列のパーツを削除する</summary>
	public class RandomCrossDelete:SubSkill {
		[SerializeField] private List<PieceManager.PieceState> TargetPiece;
		
		[Space(15)]
		[HideInInspector] public TargetType RowValueType;
		[HideInInspector] public int RowOriginPower;
		
		[HideInInspector]
		[Space(15)]
		public TargetType ColumnValueType;
		[HideInInspector] public int ColumnOriginPower;
		
		/// <summary>
		/// Collects one entry per row holding a target piece; RowChosen fills it, and ColumnChosen
		/// fills NominationColumn below in the same way for columns.
		/// </summary>
		private List<int> NominationRow;
		private List<int> NominationColumn;
		/// <summary>
		/// Reused: first for the drawn rows, then for the drawn columns.
		/// </summary>
		private int[] DeleteLine;
		/// <summary>
		/// Filled by ForParticleListCreate and destroyed in ParticleAfter.
		/// </summary>
		private List<int> DeletePiece;
		public  enum TargetType{
			EffectPower,
			Origin,
		}
		/// <summary>削除する行と列を選出し演出を開始する</summary>
		protected override void BeginAction() {
			// Wave number per cell; Grid.width marks an unstamped cell, since waves run
			// 0..Grid.width-1 and ForParticleListCreate never collects that value.
			int[] RelayPiece= Enumerable.Repeat(Grid.width, Grid.width*Grid.height).ToArray();
			
			// Reset first because RowChosen refuses any row already in the list.
			NominationRow = new List<int>();
			// RowChosen records each accepted row in NominationRow, and rows are drawn from that
			// list rather than from the returned cells.
			int[] nomination = NominationFiltering(RowChosen);
			
			DeletePiece = new List<int>();
			
			int num = EffectValue;
			if (RowValueType == TargetType.Origin) {
				num = RowOriginPower;
			}
			
			DeleteLine = RandomSelect(NominationRow.ToArray(), num);
			
			for(int i=0; i<Grid.width; i++) {
				for(int j=0; j<DeleteLine.Length; j++) {
					// Along a drawn row, i is the column; a target piece in column 3 gets wave 3,
					// and a smaller wave already stamped is kept.
					int id = DeleteLine[j] + i*Grid.height;
					Piece piece = PieceManager.PieceMap[id];
					if (piece == null) {
						continue;
					}
					if (!this.TargetPiece.Contains(piece.State)) {
						continue;
					}
					
					if(RelayPiece[id]>i) {
						RelayPiece[id]=i;
					}
				}
			}
			
			
			NominationColumn = new List<int>();
			nomination = NominationFiltering(ColumnChosen);
			
			num = EffectValue;
			if (ColumnValueType == TargetType.Origin) {
				num = ColumnOriginPower;
			}
			DeleteLine = RandomSelect(NominationColumn.ToArray(), num);
			foreach(int item in NominationColumn) {
				Debug.Log(item);
			}

			
			// Along a drawn column, offset Grid.height-1 gets wave 0 and offset 0 gets wave
			// Grid.height-1, written only when the current value exceeds i.
			for(int i=Grid.height-1; i>=0; i--) {
				for(int j=0; j<DeleteLine.Length; j++) {
					int id = DeleteLine[j] * Grid.width + i;
					Piece piece = PieceManager.PieceMap[id];
					if (piece == null) {
						continue;
					}
					if (!this.TargetPiece.Contains(piece.State)) {
						continue;
					}
					
					if(RelayPiece[id]>i) {
						RelayPiece[id]=Grid.height-1-i;
					}
				}
			}
			
			// Grid.width waves match the Grid.width buckets ForParticleListCreate builds.
			ParticlePlay(this.ForParticleListCreate(RelayPiece), Grid.width);
		}
		/// <summary>横列搭載スキルを発動するマスの選出基準、重複している行が無いかチェックして、TargetPieceが含まれていたらtrue</summary>
		public bool RowChosen(Piece piece, int i) {
			if (piece==null)				return false;
			// A second target piece in a row already recorded is refused, so each row enters
			// NominationRow once.
			int row = i % 9;
			if(NominationRow.Contains(row))		return false;
			if(!this.TargetPiece.Contains(piece.State)) {
				return false;
			}
			NominationRow.Add(row);
			return true;
		}
		/// <summary>立列搭載スキルを発動するマスの選出基準、重複している列が無いかチェックして、TargetPieceが含まれていたらtrue</summary>
		public bool ColumnChosen(Piece piece, int i) {
			if (piece==null)				return false;
			int column = i / 9;
			if(NominationColumn.Contains(column))		return false;
			if(!this.TargetPiece.Contains(piece.State)) {
				return false;
			}
			NominationColumn.Add(column);
			return true;
		}
		
		/// <summary>
		/// Bucket i holds every cell whose source value is i and whose piece is in TargetPiece; a
		/// cell has one value, so it lands in at most one bucket. Cells are also appended to
		/// DeletePiece, which BeginAction resets beforehand.
		/// </summary>
		public int[][] ForParticleListCreate(int[] source) {
			int[][] Answer = new int[Grid.width][];
			for (int i = 0; i < Grid.width; i++) {
				List<int> list = new List<int>();
				for (int j = 0; j < Grid.width * Grid.height; j++) {
					if (source[j] == i && PieceManager.PieceMap[j] != null) {
						if (this.TargetPiece.Contains(PieceManager.PieceMap[j].State)) {
							list.Add(j);
							DeletePiece.Add(j);
						}
					}
				}
				Answer[i] = list.ToArray();
			}
			return Answer;
		}
		
		/// <summary>拡散演出、削除演出等が終わった後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<DeletePiece.Count; i++) {
				{
					DestroyPiece(DeletePiece[i]);
				}
			}
			
			PieceManager.action.DropPiece(0.38f);
		}
	}
}
