/*
 * Runs a boss-display gimmick that takes damage only from gimmicks whose state equals Tg[0]; match
 * hits only play a sound.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object{
	public class StudyKaname : Gimmick{
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{

			// When Acquisition is 1, bossChild gets false and no Hp value; any other value shows
			// the Hp.
			if (Acquisition == 1) {
				bossChild.Init (this,false);
			} else {
				bossChild.Init (this,true);
				bossChild.SetHp (Hp);
			}
		}
		public override void GimmickDamage (Piece gim = null)
		{
			// Only gimmicks whose state equals Tg[0] deal damage; a null gim deals none.
			if (gim && (int)gim.State == Tg [0]) {
				Damage ();
			}
		}
		public override void BeginOfTurn ()
		{

		}
		public override void EndOfTurn ()
		{
			
		}
		public override void Damage (int matchX, int matchY)
		{
			PlaySound (0, 0);
		}
		void Damage(){
			Hp -= 1;
			bossChild.Damage (Hp);
			// bossChild has already shown the new Hp, and dead makes removal happen only once.
			if(Hp <= 0){
				if (dead) {
					return;
				}
				dead = true;
				PlaySound (1, 3);
				GimDelete (Id,false, Pa[1]);
			}else{
				PlaySound (0, 0);
				PieceManager.action.InstantiateParticle (Position, Pa[0],-5f);
				DamageIdleReturn ();
			}
		}

		void DamageIdleReturn(){
			bossChild.Damage (Hp,false);
		}
	}
}
