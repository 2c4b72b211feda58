/*
 * A boss piece that loses one hit point per hit and, on every second free turn, steps one cell and
 * may turn a plain piece at the cell it left into a bones piece. EndOfTurn either counts down the
 * skill-wait counter in sozai[4] or advances turn, and starts MakiMove when turn passes 1.
 * MakiMove records PosBeforeMove, swaps the boss into a random free neighbour and starts
 * BossAnimation. BossAnimation sets Situation to Action and calls bossChild.ChildTrigger.
 * AnimCallFunc with param 8003 then runs Skill0 on the recorded cell and returns Situation to
 * Ready.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class Jack : Gimmick {
		public Jack () : base(){}
		//オリジナルデータ
		private readonly string [] audioClipFiles = { "bone3_puzzlese" , "bone1_puzzlese" , "bone5_puzzlese" };   //動的に読み込むSEファイル名の配列
		private static AudioClip[] se                = new AudioClip[3];
		private static bool        SELoad            = false;

		int randomY;
		int turn;
		private Vector3 PosBeforeMove;
		
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			Container.isBoss = true;
			bossChild.Init (this,true);
			bossChild.SetHp (Hp,5,0.1f,false);
			
			// Particles 91 and 92 are loaded here because Damage and Skill0 create them later. 103
			// is created now with Animator.transform passed in and set to loop.
			PieceManager.action.LoadParticle (91);
			PieceManager.action.LoadParticle (92);
			PieceManager.action.LoadParticle (103);
			GameObject obj = PieceManager.action.InstantiateParticle (pos,103,-1f,Animator.transform);
			// InstantiateParticle can hand back nothing, so looping is set only when an object
			// came back.
			if (obj){
				obj.GetComponent<ParticleSystem>().loop = true;
				obj.GetComponent<ParticleSystem>().Play();
			}

			// SEセット
			PlaySound(0, 0);
		}
		// アクセスエリア
		public override void SkillWait(int round){
			// sozai[4] holds the remaining wait rounds. While it is above zero, EndOfTurn only
			// counts it down and Damage skips the idle return.
			sozai[4] = round;
			Debug.Log ("スキルWait");
			bossChild.SkillWait (2);
		}
		public override void SkillDamage(){
			Damage ();
		}
		public override void SkillDamage(int num){
			// Subtracting num - 1 here and one more in Damage removes num in total: Hp 10 with num
			// 3 becomes 8, then 7.
			Hp = Hp - num + 1;
			Damage ();
		}
		public override void PowerDamage(PieceManager.PieceState powerState){
			Damage ();
		}
		public override void GimmickDamage(Piece gim = null){
			Damage ();
		}
		public override void Damage(int matchX,int matchY){
			Damage ();
		}
		public override void BeginOfTurn(){
			randomY = 0;
		}
		public override void EndOfTurn(){
			// During a skill wait the boss neither moves nor counts turns. When the count reaches
			// zero, DamageIdleReturn restores the idle display.
			if(sozai[4] > 0){
				sozai[4]--;
				if (sozai[4] < 0) {
					sozai[4] = 0;
				}
				if(sozai[4] == 0){
					DamageIdleReturn ();
				}
				return;
			}
			// turn goes 1, then 2, which resets it to 0 and starts MakiMove, so the boss moves on
			// every second turn without a wait.
			turn++;
			if (turn > 1) {
				turn = 0;
				Container.runCortian (MakiMove);
			}
		}
		/// <summary>
		/// Every damage path ends here with one point lost. dead keeps the death sound and
		/// ScaleAndDestroy from running again when more hits arrive at or below zero. A surviving
		/// hit plays sound 1 and returns to idle unless a wait is running.
		/// </summary>
		void Damage(){
			Hp -= 1;
			AudioManager.PlaySoundEffect (AudioManager.GameSe.boss_hit, 1f);
			bossChild.Damage (Hp,true);
			Debug.Log ("Jack Hp" + Hp);
			PieceManager.action.InstantiateParticle (Position,91, -5f);
			if(Hp <= 0){
				if (dead)
					return;
				dead = true;
				bossChild.SetHp (Hp,5,0.1f,false);
				PlaySound(0, 2);
				Container.ScaleAndDestroy (false,false);
			}else{
				PlaySound(0, 1);
				if(sozai[4] > 0){
					return ;
				}
				DamageIdleReturn ();
			}
		}

		private void Skill0(int x){

			Debug.Log("Jack Bones");

			// A recorded row above 6 is skipped, so only cells with y up to 6 can be converted.
			if(PosBeforeMove.y > 6f){
				return ;
			}

			// Only a plain piece at the cell left before moving is converted. Range(0,2) on ints
			// gives 0 or 1, so bones_1 and bones_2 are equally likely.
			Piece checkPiece = PieceManager.PieceMap [(int)PosBeforeMove.x * Grid.Width + (int)PosBeforeMove.y];
			if(checkPiece && checkPiece.pieceClass == PieceManager.PieceClass.UsualPiece){
				int randomNum = UnityEngine.Random.Range (0,2);
				PieceManager.SummonType random = PieceManager.SummonType.bones_1;
				if(randomNum == 0){
					random = PieceManager.SummonType.bones_1;
				}else{
					random = PieceManager.SummonType.bones_2;
				}

				checkPiece.ChooseClass (checkPiece.Position,PieceDataManager.GetPieceData((int)random),false);
				PieceManager.action.InstantiateParticle (Position,92, -5f);
			}
		}

		#region MoveAnimation
		/// <summary>
		/// PosBeforeMove is captured before the swap for Skill0 to use. An occupied neighbour that
		/// is not dropping makes the loop draw again without counting, and no free neighbour ends
		/// it. The 0.42 s wait outlasts the 0.4 s swap. Ready is set only if Situation is still
		/// Moving, so the Action set by BossAnimation is left for AnimCallFunc to clear.
		/// </summary>
		private IEnumerator MakiMove () {
			Situation = PieceManager.PieceSituation.Moving;
			int kaisu = 0;
			PosBeforeMove = LastPos;
			while (kaisu < 1) {
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly (LastPos,true);
				if (nextPos != PieceManager.nilVector3) {
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if (!gim || (gim && gim.drop) ) {
						PieceManager.SwapGimmickPiece (Container, Position, nextPos, 0.4f);
					} else {
						continue;
					}
					Container.runCortian (BossAnimation);
					kaisu++;
					yield return new WaitForSeconds (0.42f);
				} else {
					break;
				}
			}
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		private void DamageIdleReturn () {
			bossChild.Damage (Hp,false);
		}
		private IEnumerator BossAnimation () {
			Situation = PieceManager.PieceSituation.Action;
			yield return new WaitForSeconds (0.2f);
			bossChild.ChildTrigger ();
		}
		#endregion

		/// <summary>
		/// Param 8003 runs the bones skill and releases the Action state that BossAnimation set.
		/// </summary>
		public override void AnimCallFunc (int param) {
			if (param == 8003) {
				Skill0 (1);
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
