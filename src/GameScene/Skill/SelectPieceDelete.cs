/*
 * Destroys the piece at each position that the selection step passes to ProcessToTarget.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>選択されたパーツを削除する</summary>
	public class SelectPieceDelete:DesignationSubSkill {
		/// <summary>対象のパーツを処理する処理</summary>
		protected override void ProcessToTarget(int[] target) {
			// Positions are destroyed in array order, and an empty target array destroys nothing.
			for (int i = 0; i < target.Length; i++) {
				// No refill is triggered here.
				DestroyPiece(target[i]);
			}
		}
	}
}
