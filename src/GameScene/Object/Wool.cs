/*
 * Cloud gimmick that loses one Hp per hit. Above zero it plays the CloudAppear animation, and
 * AnimCallBack later picks the sprite for the Hp left. At zero it plays its sound and removes its
 * container.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using GameScene.Utility;

	public class Wool : Gimmick {

		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);

		}
		override public void SaveDataFukki() {
			AnimCallBack();
		}
		override public void SkillDelete() {
			Hp = 0;
			DeleteCloud();
		}
		override public void PowerDamage(PieceManager.PieceState powerState) {
			getDamage();
		}
		override public void Damage(int matchX, int matchY) {
			getDamage();
		}
		override public void GimmickDamage(Piece gim = null) {
			getDamage();
		}
		public void getDamage() {
			Hp -= 1;
			PieceManager.action.InstantiateParticle(Position, 207, -5);
			if (Hp <= 0) {
				DeleteCloud();
			} else {
				Animator.SetTrigger("CloudAppear");
			}
		}
		public override void AnimCallBack() {
			//通常に戻る
			if (Hp <= 0) {
				return;
			}
			// Sprites are indexed by Hp minus one, so Hp 3 shows mySprites[2].
			Render.sprite = mySprites[Hp - 1];
		}
		void DeleteCloud() {
			Hp = 0;
			PlaySound(0, 0);
			Container.ScaleAndDestroy();

		}
	}
}
