/*
 * A boss piece that loses one hit point per hit, steps up to two cells on each free turn, and
 * sometimes turns one random plain piece into piece data 103. EndOfTurn counts down the skill-wait
 * counter in sozai[4], or else advances round, sets muddy on every third free turn and starts
 * MakiMove. Damage also sets muddy at some Hp values and starts BossAnimation itself. AnimCallFunc
 * with param 8003 places the piece, clears muddy and returns Situation to Ready. BeginOfTurn
 * clears muddy as well.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class Kagura : Gimmick {
		public Kagura () : base (){
			
		}

		int round;
		int randomY,randomX;
		int muddy;
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			Container.isBoss = true;
			PieceManager.action.LoadParticle (9);    //水たまりの生成パーティクルを生成
			PieceManager.action.LoadParticle (56);   //水たまりの飛散パーティクルを生成
			bossChild.Init (this,true);
			bossChild.SetHp (Hp,5,0.1f,false);
		}
		// アクセスエリア
		public override void SkillWait(int round){
			// sozai[4] is the count of wait rounds. While it is positive, EndOfTurn only counts it
			// down and Damage stops before the idle return.
			sozai[4] = round;
			Debug.Log ("スキルWait");
			bossChild.SkillWait (2);
		}
		public override void SkillDamage(){
			Damage ();
		}
		public override void SkillDamage(int num){
			// With the extra point taken in Damage, num points are removed in total: Hp 12 with
			// num 4 ends at 8.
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
			muddy = 0;
		}
		public override void EndOfTurn(){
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
			// round counts only free turns. On the third it resets and sets muddy, so the MakiMove
			// started below ends by starting BossAnimation.
			round++;
			if (round >= 3) {
				round = 0;
				muddy = 1;
			}
			Container.runCortian (MakiMove);
		}
		/// <summary>
		/// Reaching zero removes the boss through GimDelete with particle 56, and dead stops this
		/// from repeating. A hit during a skill wait stops after the HP display update.
		/// </summary>
		void Damage(){
			Hp -= 1;
			bossChild.Damage (Hp,true);
			AudioManager.PlaySoundEffect (AudioManager.GameSe.boss_hit, 1f);
			Debug.Log ("Kagura Hp" + Hp);
			if(Hp <= 0){
				if (dead)
					return;
				dead = true;
				bossChild.SetHp (Hp,5,0.1f,false);
				GimDelete (Id, true, 56);
				return;
			}
			if(sozai[4] > 0){
				return ;
			}
			DamageIdleReturn ();
			// Hp can only be positive here, so multiples of 5 such as 10 or 5, or exactly 3, set
			// muddy and start the animation right away.
			if(Hp % 5 == 0 || Hp == 3){
				muddy = 1;
				Container.runCortian (BossAnimation);
			}
		}

		#region MoveAnimation
		/// <summary>
		/// Up to two steps into random free neighbours, 0.42 s apart. An occupied, non-dropping
		/// neighbour is redrawn without counting, and no free neighbour stops early. Ready is
		/// restored only if BossAnimation has not already switched Situation to Action.
		/// </summary>
		private IEnumerator MakiMove () {
			Situation = PieceManager.PieceSituation.Moving;
			int kaisu = 0;
			while (kaisu < 2) {
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly (LastPos,true);
				if (nextPos != PieceManager.nilVector3) {
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if (!gim || (gim && gim.drop) ) {
						PieceManager.SwapGimmickPiece (Container, Position, nextPos, 0.4f);
					} else {
						continue;
					}
					kaisu++;
					yield return new WaitForSeconds (0.42f);
				} else {
					break;
				}
			}
			if (muddy == 1) {
				Container.runCortian (BossAnimation);
			}
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		/// <summary>
		/// Walks cell indices in the order GetRandom returns them and converts the first one whose
		/// index modulo 9 is at most 6 and that holds a Ready plain piece. It returns after one
		/// conversion, so each call changes at most one piece, and none if no cell qualifies.
		/// </summary>
		private void RandomMuddyWater (int muddy) {
			int[] randomNum = RandomManager.GetRandom (Grid.Width * Grid.Height);

			for(int i=0;i<randomNum.Length;i++){		//フロアの数だけ繰り返し
				int RandomX = randomNum[i] % 9;		//X座標はランダム番号をフロアの縦幅で割った余り
				if(RandomX > 6){
					continue;
				}
				int RandomY= randomNum[i] / 9;		//Y座標はランダム番号をフロアの縦幅で割った

				Piece rndPiece = PieceManager.PieceMap[randomNum[i]];

				if(!rndPiece){
					continue;
				}
				if(rndPiece.situation != PieceManager.PieceSituation.Ready){
					continue;
				}
				if(rndPiece.pieceClass != PieceManager.PieceClass.UsualPiece){
					continue;
				}

				//生成パーティクルを再生
				PieceManager.action.InstantiateParticle ( rndPiece.Position, Pa[0], -5f);

				rndPiece.ChooseClass (Position, PieceDataManager.GetPieceData (103),false);
				return ;
			}
		}

		private void DamageIdleReturn () {
			bossChild.Damage (Hp,false);
		}

		private IEnumerator BossAnimation () {
			Situation = PieceManager.PieceSituation.Action;
			yield return new WaitForSeconds (0.25f);
			bossChild.ChildTrigger ();
		}
		#endregion


		public override void AnimCallFunc (int param) {
			if (param == 8003) {
				// muddy is 0 or 1 and is cleared once used, so each triggered animation places
				// at most one piece.
				for (int i = 0; i < muddy; i++) {
					RandomMuddyWater (1);
				}
				muddy = 0;
				PlaySound (0, 0);
				// This releases only the Action state set by BossAnimation. A Moving state from
				// MakiMove is left for MakiMove to clear.
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
