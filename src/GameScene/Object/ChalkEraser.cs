/*
 * A one-shot piece: any damage route runs DamageProcess once, guarded by dead. That call plays its
 * effect and asks the manager to damage pieces of state Tg[0], passing Container.limit and
 * particle Pa[1]. It then shrinks away.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class ChalkEraser : Gimmick {

	public ChalkEraser(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
	}

	public override void SkillDamage(){
		DamageProcess ();
	}

	public override void SkillAction(){
		DamageProcess ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		DamageProcess ();
	}

	public override void Damage(int matchX, int matchY){
		DamageProcess ();
	}

	public override void GimmickDamage(Piece gim = null){
		DamageProcess ();
	}

	private void DamageProcess(){
		if (dead) {
			return;
		}
		dead = true;
		PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
		PlaySound (0, 0);
		PieceManager.action.GimmickDamage ((PieceManager.PieceState)Tg[0], Container,Container.limit,Pa[1]);
		Container.ScaleAndDestroy (false,false,0.3f);
	}
}
}
