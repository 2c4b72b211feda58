/*
 * Runs a one-shot gimmick that dies on the first gimmick, power or NoEffectDamage call. It plays a
 * particle, puts up to three random normal pieces to sleep, then reports through CheckTargetDie.
 * SkillDelete instead destroys it directly, with no sleep attack.
 */
using UnityEngine;

using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;
namespace GameScene.Object{
	public class Sugar : Gimmick{
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}
		public override void SkillDelete ()
		{
			PlaySound (0, 0);
			Container.ScaleAndDestroy (false, false, .3f);
		}
		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}
		public void NoEffectDamage(){
			DamageProcess ();
		}

		void DamageProcess(){
			// dead keeps the sleep attack and the report from running twice.
			if (dead) {
				return;
			}
			dead = true;
			PlaySound (0, 0);
			PieceManager.action.InstantiateParticle (Position, 106, -5f);
			SleepAttack ();
			Container.CheckTargetDie (true, 0, 1);
		}

		void SleepAttack(){
			PlaySound (1, 1);
			List<Piece> lp = PieceManager.GetRandomPiece (PieceManager.PieceState.normal, 3, false, 6);
			for (int i = 0; i < lp.Count; i++) {
				GameObject obj = PieceManager.action.InstantiateParticle (Position, 107, -5f);
				obj.transform.SetParent (GridManager.create.GetPieceParent);
				obj.transform.localPosition = Position;
				lp[i].ChangeState (PieceManager.PieceState.sle, 1);
			}
		}
	}
}
