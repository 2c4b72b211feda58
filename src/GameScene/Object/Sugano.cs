/*
 * Runs a boss gimmick with a bossChild health bar that wanders one cell per turn and, through an
 * animation event, changes the turn count with StageManager. Each hit costs one Hp, and each Hp
 * divisible by 5 triggers the boss animation with a recast value of 3 instead of 2. SkillWait
 * stores a pause in sozai[4]; during it, hits skip the idle return and the animation, and
 * EndOfTurn counts down instead of moving. MakiMove runs as a coroutine with a 30 percent chance
 * of also triggering the animation. Event 8003 spawns effects at the four skillPosition anchors
 * and restores Ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object{
	public class Sugano : Gimmick{
		int recastTurn = 2;
		Transform[] skillPosition = new Transform[4];
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Container.isBoss = true;
			PieceManager.action.LoadParticle (56);
			PieceManager.action.LoadParticle (59);
			bossChild.Init (this, true);
			bossChild.SetHp (Hp);
			GameObject obj = PieceManager.action.numberSkill;
			for(int i = 0 ; i < 4; i++){
				// Caches the first four children of numberSkill as the anchors RecastTurnUp spawns
				// particles on, so numberSkill needs at least four children.
				skillPosition [i] = PieceManager.action.numberSkill.gameObject.transform.GetChild (i).gameObject.transform;
			}
		}
		public override void SkillWait (int round)
		{
			sozai [4] = round;
			Debug.Log ("スキルWait");
			bossChild.SkillWait (2);
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			Damage ();
		}
		public override void SkillDamage ()
		{
			Damage ();
		}
		public override void SkillDamage (int num)
		{
			// Adding 1 first makes Damage's decrement total num; for example, Hp 20 with num 4
			// leaves 16.
			Hp = Hp - num + 1;
			Damage ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			Damage();
		}
		public override void Damage (int matchX, int matchY)
		{
			Damage ();
		}
		public override void BeginOfTurn ()
		{
			// The reset means a 3 set by a fifth-Hp hit lasts only until the next turn begins.
			recastTurn = 2;
		}
		public override void EndOfTurn ()
		{
			if(sozai [4] > 0){
				sozai [4]--;
				if (sozai [4] < 0) {
					sozai [4] = 0;
				}
				if (sozai [4] != 0) {
					return;
				}
				DamageIdleReturn ();
			}else{
				Container.runCortian(MakiMove);
			}
		}
		void Damage(){
			Hp -= 1;
			Debug.Log ("Sugano Hp" + Hp);
			bossChild.Damage (Hp);
			if(Hp <= 0){
				if (dead) {
					return;
				}
				dead = true;
				bossChild.SetHp(Hp);
				GimDelete (Id,true, 56);
				return;
			}
			AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
			if (sozai [4] > 0) {
				return;
			}
			DamageIdleReturn ();
			// For example, a hit taking Hp from 11 to 10 triggers the animation with recast 3,
			// while 10 to 9 does not.
			if(Hp%5 == 0){
				recastTurn = 3;
				BossAnimation ();
			}
		}
		void RecastTurnUp(int turn){
			Debug.Log ("Sugano RecastTurnUP" + turn);
			for (int i = 0; i < 4; i++) {
				PieceManager.action.InstantiateParticle (new Vector2(0,0), Pa[0], 0f, skillPosition[i]);
			}
			StageManager.SubSkill_TurnChanger (turn);
		}

		IEnumerator MakiMove(){
			Situation = PieceManager.PieceSituation.Moving;
			int num = 0;
			// The loop ends after one swap or when no free neighbour exists; a cell holding a
			// gimmick that does not drop makes it pick again.
			while (num < 1) {
				Vector3 nearVector = PieceManager.getAroundNoGimmickSpaceRandomly (LastPos, true);
				if (nearVector != PieceManager.nilVector3) {
					PieceManager.gimSwapTime = .1f;
					Piece gim = PieceManager.PieceMap [(int)nearVector.x * Grid.Width + (int)nearVector.y];
					if(!gim || (gim && gim.drop)){
						PieceManager.SwapGimmickPiece (Container, Position, nearVector, .4f, 0, false);
					}
					else
						continue;
					num++;
					yield return new WaitForSeconds (.42f);
				}else
					break;
			}
			// With int bounds, Random.Range excludes 101, so rand is 0 to 100 and 30 of those 101
			// values trigger the animation.
			int rand = Random.Range(0,101);
			if (rand < 30) {
				BossAnimation ();
			}
			// Skips the reset when BossAnimation switched to Action, since AnimCallFunc clears
			// that state on event 8003.
			if(Situation == PieceManager.PieceSituation.Moving)
				Situation = PieceManager.PieceSituation.Ready;
		}
		void DamageIdleReturn(){
			bossChild.Damage (Hp,false);
		}
		void BossAnimation(){
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger ();
		}
		public override void AnimCallFunc (int param)
		{
			if (param == 8003) {
				PlaySound (0, 0);
				RecastTurnUp(recastTurn);
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
