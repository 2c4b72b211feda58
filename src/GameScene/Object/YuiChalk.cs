/*
 * Boss that answers every hit by firing snowball particles; Hp is not changed here. Each hit adds
 * shots and starts CannonOn if it is not already running. At the start of each turn it picks a
 * random piece in the Tg[1] state and stores its last cell in sozai[0] and sozai[1], which
 * CannonOn aims around. A sozai[0] of -1 means no target, so shots land on random cells.
 */
namespace GameScene.Object {
	using UnityEngine;
	using System.Collections;
	using GameScene.Manager;
	//結衣
	public class YuiChalk : Gimmick {

		int snowball;
		bool ashitteru;

		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
			sozai[0] = -1;
			bossChild.Init(this, false);
			bossChild.SetHp(Hp);
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(3);
		}
		override public void SkillDamage() {
			DamageProcess();
		}
		override public void SkillAction() {
			DamageProcess();
		}
		override public void PowerDamage(PieceManager.PieceState powerState) {
			DamageProcess();
		}
		override public void Damage(int matchX, int matchY) {
			DamageProcess();
		}
		override public void GimmickDamage(Piece gim = null) {
			// A hit from a Tg[0] piece adds bonus shots by its acquisition level on top of the one
			// DamageProcess adds, so level 2 gives 5 + 1 = 6.
			if (gim && (int)gim.State == Tg[0]) {
				PieceManager.action.InstantiateParticle(Position, Pa[1], -5);
				if (gim.acquisition == 0) {
					snowball += 1;
				}
				if (gim.acquisition == 1) {
					snowball += 2;
				}
				if (gim.acquisition == 2) {
					snowball += 5;
				}
			}
			DamageProcess();
		}
		private void DamageProcess() {
			int num = Random.Range(0, 3);
			PlaySound(0, num);
			snowball += 1;
			bossChild.Damage(Hp, false);
			// A running CannonOn reads snowball again on each pass, so shots added meanwhile are
			// fired by the same loop.
			if (ashitteru == false) {
				Container.runCortian(CannonOn);
			}
		}
		public override void BeginOfTurn() {
			var target = PieceManager.GetRandomPiece((PieceManager.PieceState)Tg[1], 1);
			if (target.Count > 0 && target[0] != null) {
				sozai[0] = (int)target[0].LastPos.x;
				sozai[1] = (int)target[0].LastPos.y;
			} else {
				sozai[0] = -1;
			}
		}
		public override void EndOfTurn() {
		}
		IEnumerator CannonOn() {
			if (Acquisition == 1) {
				Animator.SetTrigger("BeamDropActivate");
			}
			ashitteru = true;
			while (snowball > 0) {
				yield return new WaitForSeconds(0.1f);
				PlaySound(1, 3);
				Vector3 vecti = new Vector3(0, 0);
				if (sozai[0] != -1) {
					int x = Random.Range(-1, 2);
					int y = Random.Range(-1, 2);
					// Random.Range(-1, 2) yields -1, 0 or 1, so shots scatter over the 3 by 3
					// block around the target.
					vecti = new Vector3(sozai[0] + x, sozai[1] + y);
				} else {
					int rand = Random.Range(0, 81);
					vecti = new Vector3(rand / 9, rand % 9);
				}
				GameObject obj = PieceManager.action.InstantiateParticle(Position, Pa[0], -5, GridManager.create.GetPieceParent);
				obj.transform.localPosition = Position;
				ParticleFlyDamage par = obj.GetComponent<ParticleFlyDamage>();
				par.Init(vecti, Container, Pa[2], Container.limit / 10);
				snowball--;
			}
			if (snowball < 0) { snowball = 0; }
			ashitteru = false;
		}
	}

	public class chain : Gimmick {
	}
}
