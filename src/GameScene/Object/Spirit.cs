/*
 * Runs a spirit gimmick that loses one Hp per match, gimmick or delete hit, and answers power hits
 * with only a sound. At zero it marks itself dead and reports through CheckTargetDie; otherwise it
 * replays CloudAppear, and AnimCallBack shows mySprites[Hp-1].
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;
namespace GameScene.Object{
	public class Spirit : Gimmick{
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
		}

		public override void SkillDelete ()
		{
			// Zeroing Hp first makes the decrement land at -1, so one SkillDelete always kills.
			Hp = 0;
			getDamage ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			PlaySound (0, 2);
		}
		public override void Damage (int matchX, int matchY)
		{
			getDamage ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			getDamage ();
		}
		public void getDamage(){
			Hp -= 1;
			PieceManager.action.InstantiateParticle (Position, Pa [0],-5f);
			if(Hp <= 0){
				if (dead) {
					return;
				}
				dead = true;
				PlaySound (1, 1);
				Container.CheckTargetDie (true, 0, 1);
			}else{
				PlaySound (1, 0);
				Animator.SetTrigger ("CloudAppear");
			}
		}

		public override void AnimCallBack ()
		{
			if (Hp - 1 < 0) {
				return;
			}
			Render.sprite = mySprites [Hp-1];
		}
		void Delete(){
			Container.ScaleAndDestroy (false, false, .3f);
		}
	}
}
