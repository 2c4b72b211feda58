/*
 * A boss piece that loses one hit point per hit, steps up to two cells on each free turn, and
 * after damage may turn random plain pieces into piece data 112. EndOfTurn counts down the
 * skill-wait counter in sozai[4] while it is positive, and otherwise starts MakiMove. Damage1 adds
 * to oil and starts BossAnimation when oil is non-zero. AnimCallFunc with param 8003 then calls
 * RandomOil once per unit of oil, clears it and returns Situation to Ready.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class Kaname : Gimmick {
		public Kaname () : base (){
			
		}
		int oil;
		int randomY,randomX;
		// Use this for initialization
		public override void InitProcessInside(UnityEngine.Vector2 pos,PieceDataManager.PieceDataStruct data){
			Container.isBoss = true;
			PieceManager.action.LoadParticle (9);    //水たまりの生成パーティクルを生成
			PieceManager.action.LoadParticle (56);   //水たまりの飛散パーティクルを生成
			bossChild.Init (this,true);
			bossChild.SetHp (Hp,5,0.1f,false);
		}
		// アクセスエリア
		public override void SkillWait(int round){
			sozai[4] = round;
			Debug.Log ("スキルWait");
			bossChild.SkillWait (2);
		}
		public override void SkillDamage(){
			Damage1 ();
		}
		public override void SkillDamage(int num){
			// Together with the point removed in Damage1, this takes num points in total.
			Hp = Hp - num + 1;
			Damage1 ();
		}
		public override void PowerDamage(PieceManager.PieceState powerState){
			Damage1 ();
		}
		public override void GimmickDamage(Piece gim = null){
			Damage1 ();
		}
		public override void Damage(int matchX,int matchY){
			Damage1 ();
		}
		public override void BeginOfTurn(){
			oil = 0;
		}
		public override void EndOfTurn(){
			// While waiting, the boss does not move. The idle display returns on the turn the
			// count reaches zero.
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

			Container.runCortian (MakiMove);
		}
		/// <summary>
		/// Reaching zero removes the boss once through GimDelete, guarded by dead. A hit during a
		/// skill wait stops after the HP display update and adds no oil.
		/// </summary>
		void Damage1(){
			Hp -= 1;
			AudioManager.PlaySoundEffect (AudioManager.GameSe.boss_hit, 1f);
			bossChild.Damage (Hp,true);
			Debug.Log ("Kaname Hp" + Hp);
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
			if (Hp == 10 || Hp == 5) {
				// oil accumulates until the animation places it and is also reset in BeginOfTurn;
				// each unit places one oil piece when the animation fires.
				oil += 2;
			}
			// Range(0,100) gives 0 to 99, so the values 0 to 14 add one oil: 15 chances in 100.
			// Reaching Hp 10 with a draw of 7 gives oil 3.
			randomX = UnityEngine.Random.Range (0,100);
			if(randomX < 15){
				oil++;
			}
			if (oil != 0) {
				Container.runCortian (BossAnimation);
			}
		}

		#region MoveAnimation
		/// <summary>
		/// Random free neighbours are chosen two times, 0.42 s apart. Occupied cells that are not
		/// dropping are redrawn without counting, and no free neighbour stops early. Oil is never
		/// placed from here; only damage starts the animation.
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
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		/// <summary>
		/// Converts the first cell, in GetRandom order, whose index modulo 9 is at most 6 and that
		/// holds a Ready plain piece. Particle 9 is played on that cell. At most one piece changes
		/// per call.
		/// </summary>
		private void RandomOil (int oil) {
			int[] randomNum = RandomManager.GetRandom (Grid.Width * Grid.Height);

			for(int i=0;i<randomNum.Length;i++){
				int RandomX = randomNum[i] % 9;
				if(RandomX > 6){
					continue;
				}
				int RandomY= randomNum[i] / 9;

				Piece rndPiece = PieceManager.PieceMap [randomNum [i]];
				if (!rndPiece || (rndPiece && rndPiece.pieceClass != PieceManager.PieceClass.UsualPiece)) {
					continue;
				}
				if (rndPiece.situation != PieceManager.PieceSituation.Ready) {
					continue;
				}
				rndPiece.ChooseClass (Position, PieceDataManager.GetPieceData (112),false);
				//生成パーティクルを再生
				PieceManager.action.InstantiateParticle ( rndPiece.Position, 9, -5f);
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
				// oil 3 calls RandomOil three times and converts up to three pieces. Zeroing oil
				// afterwards keeps a later event from placing them again.
				for (int i = 0; i < oil; i++) {
					RandomOil (1);
				}
				oil = 0;
				PlaySound (0, 0);
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
