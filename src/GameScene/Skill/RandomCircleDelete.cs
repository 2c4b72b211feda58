/*
 * Deletes target-state pieces in diamond-shaped areas around randomly chosen seed pieces.
 * BeginAction picks seeds from the pieces Chosen accepts and grows each into its area with
 * CreateDeleteMap. All the resulting cells are played as the first of four particle waves, and
 * ParticleAfter destroys them and drops the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>ランダムに選んだパーツを中心に範囲内のパーツを削除する</summary>
	public class RandomCircleDelete:SubSkill {
		[SerializeField] private List<PieceManager.PieceState> TargetPiece;
		
		[SerializeField]
		[Space(15)]
		public  TargetType targetType;
		[HideInInspector] public int OriginPower;
		
		[Space(15)]
		[HideInInspector] public int CircleSize;
		
		private int[] DeletePiece;
		/// <summary>指定された数のパーツを選出、残った分はランダム</summary>
		protected override void BeginAction() {
			int[] nomination = NominationFiltering(Chosen);
			int num = EffectValue;

			if (targetType == TargetType.Origin) {
				num = OriginPower;
			}
			DeletePiece = RandomSelect(nomination, num);
			DeletePiece = CreateDeleteMap(DeletePiece, CircleSize);
			
			// Waves 1 to 3 are set to empty arrays rather than left null; every deleted cell goes
			// in wave 0.
			int[][] DeleteMap = new int[4][];
			for(int i=0; i<DeleteMap.Length; i++) {
				DeleteMap[i] = new int[0];
			}
			DeleteMap[0]=DeletePiece;
			ParticlePlay(DeleteMap, 4);
		}
		
		public enum TargetType{ EffectPower, Origin }

		/// <summary>
		/// Cells are stored column by column, so bx is the column and by the row. For each seed it
		/// keeps every cell within size steps that Chosen accepts, without duplicates; e.g. if
		/// Grid.height were 9, seed 20 (column 2, row 2) with size 1 covers 19, 21, 11, 29 and 20
		/// itself.
		/// </summary>
		private int[] CreateDeleteMap(int[] BaseDeleteMap,int size = 1) {
			if(CircleSize <= 0) {
				return BaseDeleteMap;
			}
			List<int> TargetPieces = new List<int>();
			for(int i = 0; i < BaseDeleteMap.Length; i++) {
				for(int y = -size; y <= size; y++) {
					int yAbs = Math.Abs(y);
					for(int x = yAbs - size; x <= size - yAbs; x++) {
						int bx = BaseDeleteMap[i] / Grid.height;
						int by = BaseDeleteMap[i] % Grid.height;
						// Row bounds depend only on y, so break skips the rest of this row's x
						// values.
						if((by + y) < 0 || (by + y) >= Grid.height) {
							break;
						}
						// Column bounds depend on x, so continue moves on to the next x, which may
						// be in range.
						if((bx + x) < 0 || (bx + x) >= Grid.width) {
							continue;
						}
						int position = BaseDeleteMap[i] + y + x * Grid.height;
						if(TargetPieces.Contains(position)) {
							continue;
						}
						if(Chosen(PieceManager.PieceMap[position])) {
							TargetPieces.Add(position);
						}
					}
				}
			}
			return TargetPieces.ToArray();
		}
		/// <summary>選出するパーツの設定、TargetPieceに該当していればtrue</summary>
		public bool Chosen(Piece piece) {
			if (piece==null)				return false;
			if(!this.TargetPiece.Contains(piece.state))		return false;
			return true;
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
