/*
 * Deletes the row and column through each player-designated piece, in staggered waves.
 * TargetParticlePlay stamps a wave number on every cell of each cross. ForParticleListCreate
 * groups the cells that Chosen accepts by wave and records them in DeletePiece, and
 * ProcessToTarget destroys that list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>選択されたパーツの行と列のパーツを削除する</summary>
	public class SelectPieceDeleteCross:DesignationSubSkill {
		private bool AdditionalThrough;
		private List<int> DeletePiece = new List<int>();
		/// <summary>状態の初期化</summary>
		protected override void Initialize() {
			this.AdditionalThrough = false;
			this.DeletePiece = new List<int>();
		}
		/// <summary>削除演出を発生させる処理、対象が選出された後に行われる</summary>
		protected override void TargetParticlePlay(int[] target) {
			int[] RelayPiece = Enumerable.Repeat(Grid.width, Grid.width * Grid.height).ToArray();
			this.AdditionalThrough = true;
			for (int i = 0; i < target.Length; i++) {
				// Cells are stored column by column, so y is the target's column and x its row;
				// e.g. if Grid.height were 9, target 22 gives y 2 and x 4, and the loop stamps row
				// 4 at 4, 13, 22, ... with wave j and column 2 at 18..26 with Grid.height-1-j.
				int y = target[i] / Grid.height;
				int x = target[i] - Grid.height * y;
				for (int j = 0; j < Grid.height; j++) {
					if (RelayPiece[x + j * Grid.height] > j) {
						RelayPiece[x + j * Grid.height] = j;
					}
					if (RelayPiece[y * Grid.height + j] > j) {
						RelayPiece[y * Grid.height + j] = Grid.height - 1 - j;
					}
				}
			}
			this.ParticlePlay(this.ForParticleListCreate(RelayPiece), Grid.height);
		}

		public int[][] ForParticleListCreate(int[] source) {
			int[][] Answer = new int[Grid.width][];
			for (int i = 0; i < Grid.width; i++) {
				List<int> list = new List<int>();
				for (int j = 0; j < Grid.width * Grid.height; j++) {
					// A cell stamped with wave i joins bucket i only if Chosen accepts it.
					if (source[j] == i && this.Chosen(PieceManager.PieceMap[j],j)){
						list.Add(j);
						DeletePiece.Add(j);
					}
				}
				Answer[i] = list.ToArray();
			}
			return Answer;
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
