/*
 * Runs a breakable gimmick in which every hit removes one Hp and destroys up to Acquisition random
 * pieces of state Tg[0] through SkillDelete. It then either updates the bossChild display or, at
 * zero Hp, removes itself.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;

namespace GameScene.Object{
	public class Spanner : Gimmick{
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			bossChild.Init (null);

		}
		public override void SaveDataFukki ()
		{

		}
		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess ();
		}
		public override void Damage (int matchX, int matchY)
		{
			DamageProcess ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}
		public override void SkillDamage ()
		{
			// Setting Hp to 1 before the shared decrement makes any plain skill hit fatal.
			Hp = 1;
			DamageProcess ();
		}
		public override void SkillDamage (int num)
		{
			// Subtracting num - 1 first makes the shared decrement total num; for example, Hp 5
			// with num 3 leaves 2.
			Hp -= (num-1);
			DamageProcess ();			
		}
		public override void SkillAction ()
		{
			Hp = 1;
			DamageProcess ();			
		}
		public override void SkillDelete ()
		{
			Hp = 0;
			DamageProcess ();
		}
		void DamageProcess(){
			Hp -= 1;
			PieceManager.action.InstantiateParticle (Position, Pa [0],-5f);
			PlaySound (0, 0);
			BreakCrack ();
			if(Hp <= 0){
				// dead stops a second destroy when more hits land after Hp reaches zero.
				if (dead) {
					return;
				}
				dead = true;
				Container.ScaleAndDestroy (false, false, .3f);
			}else{
				bossChild.Damage (Hp);
			}
		}

		void BreakCrack(){
			List<Piece> lp = PieceManager.GetRandomPiece ((PieceManager.PieceState)Tg [0], Acquisition, true, 6);
			for (int i = 0; i < lp.Count; i++) {
				if(lp[i]){
					lp[i].SkillDelete ();
				}
			}
			Situation = PieceManager.PieceSituation.Ready;
		}
	}
}
