/*
 * Turns each player-designated piece into the gimmick named by CreatePiece, rebuilding it in place
 * from piece data looked up by the enum's integer value; empty cells are skipped.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>選択されたパーツを指定されたギミックパーツに変える</summary>
	public class SelectPieceCreateGimmick:DesignationSubSkill {
		[SerializeField] private PieceManager.SummonType CreatePiece;
		/// <summary>対象のパーツを処理する処理</summary>
		protected override void ProcessToTarget(int[] target) {
			for (int i = 0; i < target.Length; i++) {
				Piece piece= PieceManager.PieceMap[target[i]];
				if(piece!=null) {
					piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)CreatePiece), false, false);
				}
			}
		}
	}
}
