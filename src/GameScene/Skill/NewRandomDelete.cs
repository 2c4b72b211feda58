/*
 * Deletes a random set of special pieces. BeginAction filters the board with Chosen, picks
 * EffectValue cells through RandomSelect and flashes them, and ParticleAfter destroys those cells
 * and drops the board.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>ランダムに攻撃パーツを削除する</summary>
	public class NewRandomDelete:SubSkill {
		private int[] DeletePiece;
		/// <summary>
		/// Accepts six special states; dyna, which NewFixedDelete's checktype includes, is not
		/// among them.
		/// </summary>
		public bool Chosen(Piece piece) {
			return piece.State == GameScene.Manager.PieceManager.PieceState.treasureBox || piece.State == GameScene.Manager.PieceManager.PieceState.arrowHorizontal || piece.State == GameScene.Manager.PieceManager.PieceState.arrowVertical || piece.State == GameScene.Manager.PieceManager.PieceState.bomb || piece.State == GameScene.Manager.PieceManager.PieceState.rainbow || piece.State == GameScene.Manager.PieceManager.PieceState.eviPiece;
		}
				protected override void BeginAction() {
						int[] nomination = NominationFiltering(Chosen);
						int num = EffectValue;
						DeletePiece = RandomSelect(nomination, num);
						ParticlePlay(DeletePiece, ParticleType.flash);
				}
				
				/// <summary>
				/// Reads DeletePiece as filled by BeginAction, so it must run after that.
				/// </summary>
				protected override void ParticleAfter() {
						for (int i = 0; i < DeletePiece.Length; i++) {
								DestroyPiece(DeletePiece[i]);
						}
						PieceManager.action.DropPiece(0.38f);
				}
	}
}
