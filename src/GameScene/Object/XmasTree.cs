/*
 * Tree gimmick that counts down 20 balls and 1 star, which XmasBall and XmasStar deliver through
 * GimmickDamage. It shows both counts on a number display and advances its sprite as balls arrive.
 * When the balls run out it arms the stars on the board, and when both counts reach zero it
 * switches to the finished sprite and state and reduces the matching clear target.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;

	public class XmasTree : Gimmick {
		private int ball = 20;
		private int star = 1;
		HotelNumRender hotelNum;
		bool kansei;

		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
			hotelNum = PieceManager.action.InstantiateParticle(Position, 89, -5, Container.transform).GetComponent<HotelNumRender>();
			if (hotelNum) {
				hotelNum.RenderSpriteNum(star, ball);
			}
		}
		override public void GimmickDamage(Piece gim = null) {
			if (gim.State != PieceManager.PieceState.xmas_star && gim.State != PieceManager.PieceState.xmas_ball) { return; }
			if (kansei) {
				return;
			}
			if (gim.State == PieceManager.PieceState.xmas_star) {
				star--;
			}
			if (gim.State == PieceManager.PieceState.xmas_ball) {
				ball--;
			}
			HotelUp();
		}
		private void HotelUp() {
			if (hotelNum) {
				hotelNum.RenderSpriteNum(star, ball);
			}
			if (ball <= 0 && star <= 0 && kansei == false) {
				kansei = true;
				Render.sprite = mySprites[5];
				PlaySound(0, 1);
				State = PieceManager.PieceState.hotel_finish;
				IncreaseTarget();
				return;
			}
			if (kansei) {
				return;
			}
			// Sprite stages by balls left: 16 to 20 keep the current sprite, 11 to 15 use 1, 6 to
			// 10 use 2 and 1 to 5 use 3, so ball 12 shows mySprites[1].
			if (ball < 1) {
				Render.sprite = mySprites[4];
				ActiveStar();
			} else if (ball < 6) {
				Render.sprite = mySprites[3];
			} else if (ball < 11) {
				Render.sprite = mySprites[2];
			} else if (ball < 16) {
				Render.sprite = mySprites[1];
			}
		}
		private void ActiveStar() {
			// Asks for up to 81 stars and sends each one GimmickDamage with this tree's container,
			// which arms it.
			var target = PieceManager.GetRandomPiece(PieceManager.PieceState.xmas_star, 81);
			for (int x = 0; x < target.Count; x++) {
				if (target[x]) {
					target[x].GimmickDamage(Container);
				}
			}
		}
		private void IncreaseTarget() {
			// Applies only to the piece clear type: the first target whose id matches this gimmick
			// is reduced by one, and the clear is judged again.
			if (GameManager.action._clearType == GameManager.ClearType.PIECE) {
				for (int i = 0; i < GameManager.action.TargetScores.Length; i++) {
					if (Id == GameManager.action.TargetScores[i].targetID) {
						GameManager.action.TargetScores[i].SubstructVal(1);
						GameManager.action.ClearJudgement();
						break;
					}
				}
			}
		}
	}
}
