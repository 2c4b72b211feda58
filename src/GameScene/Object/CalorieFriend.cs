/*
 * A one-shot piece. Every damage route reaches DamageProcess, whose dead flag lets RecastTurnDown
 * run once. That call picks at random one of the four sub skills that still has turns left and
 * passes it Container.limit through SubSkill_TurnChanger. It then shows a particle on that skill's
 * display and destroys the piece.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class CalorieFriend : Gimmick {

	public CalorieFriend(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
	}

	public override void SkillDelete(){
		DamageProcess ();
	}

	public override void GimmickDamage(Piece gim = null){
		DamageProcess ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		DamageProcess ();
	}

	public override void MatchDamage(int x,int y){
		DamageProcess ();
	}

	public override void Damage(int matchX, int matchY){
		DamageProcess ();
	}

	private void DamageProcess(){
		if (dead) {
			return;
		}
		dead = true;
		RecastTurnDown ();
	}

	private void RecastTurnDown(){
		PlaySound (0, 0);
		PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
		int[] num = new int[4];
		int rs = 0;
		// Only skills with restTurn above zero are collected. For example, restTurn values 0, 3,
		// 0, 2 give num {1, 3} and rs 2, so Random.Range(0, 2) picks index 1 or 3.
		for (int i = 0; i < 4; i++) {
			Debug.Log (StageManager.SubSkill [i].restTurn);
			if (StageManager.SubSkill [i].restTurn > 0) {
				//使用可能なスキルが見つかったら
				num [rs] = i;
				rs++;
			}
		}
		// With no candidates, rs is 0, Random.Range(0, 0) returns 0, and num[0] still holds its
		// default 0.
		int rn = Random.Range (0, rs);
		StageManager.SubSkill_TurnChanger(num[rn],Container.limit);
		PieceManager.action.InstantiateParticle (new Vector3 (0, 0),Pa[1],0,PieceManager.action.numberSkill.gameObject.transform.GetChild(num[rn]).gameObject.transform);
		SkillManager.skillMana.DisplaySubSkillState ();
		Container.ScaleAndDestroy (false, false, 0.3f);
	}
}
}
