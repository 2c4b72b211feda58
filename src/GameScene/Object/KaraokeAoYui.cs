/*
 * A gimmick that steps one cell per turn in a random direction and, when triggered, damages lines
 * of pieces that end at a piece of its own State. BeginOfTurn writes a direction into the static
 * pos and clears the static yakuCheck, and EndOfTurn starts MoveYakuza. Because both fields are
 * static, all instances share the direction drawn last. One blocked instance sets yakuCheck and
 * cancels the moves that others have not yet made. Skill hits and Tg[0] gimmick hits go through
 * Damage, which triggers bossChild, and AnimCallFunc with param 8003 runs Skill0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class KaraokeAoYui : Gimmick {
		public KaraokeAoYui () : base (){
			
		}
		Vector3 nextPos = new Vector3(0f,0f);
		static int pos;
		bool attack;
		static bool yakuCheck;
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			bossChild.Init (this,false);
		}
		// アクセスエリア
		public override void SkillDamage(){
			Damage();
		}
		public override void SkillDamage(int num){
			Damage();
		}
		public override void SkillAction(){
			Damage ();
		}
		public override void PowerDamage(PieceManager.PieceState powerState){
			Damage (0,0);
		}
		public override void GimmickDamage(Piece gim = null){
			// Only a gimmick whose State, cast to int, equals Tg[0] causes damage. Null and other
			// gimmicks are ignored.
			if(gim && (int)gim.State == Tg[0] ){
				Damage ();
			}
		}
		public override void Damage(int matchX,int matchY){
			// Match and power hits only play one of sounds 0 to 2 and start no animation.
			int randomNum = UnityEngine.Random.Range (0,3);
			PlaySound (0, randomNum);
		}
		public override void BeginOfTurn(){
			yakuCheck = false;
			int randomNum = UnityEngine.Random.Range (0,4);
			pos = randomNum;
		}
		public override void EndOfTurn(){
			Container.runCortian (MoveYakuza);
		}
		/// <summary>
		/// No Hp is tracked. Each hit plays effects and triggers the child animation at once.
		/// </summary>
		void Damage(){
			PlaySound (1, 3);
			PieceManager.action.InstantiateParticle (Position,Pa[0], -5f);
			DamageIdleReturn ();
			BossAnimation ();
		}
		/// <summary>
		/// Scans right from the cell after LastPos up to x = 8, collecting pieces until one has
		/// this gimmick's State. Only if that piece is found does each collected piece, the match
		/// included, get GimmickDamage. From (3,2) with a match at x = 6, pieces at x 4 to 6 are
		/// hit. Skill1 runs afterwards in every case.
		/// </summary>
		private void Skill0(){
			Vector3 currentPosition = LastPos;

			int startPosX = (int)currentPosition.x + 1;
			int startPosY = (int)LastPos.y;
			List<Piece> checkPieces = new List<Piece> ();
			bool hit = false;
			for (int x = startPosX; x < 9; x++) {
				Piece checkPiece = PieceManager.PieceMap [x * Grid.Width + startPosY];
				if (checkPiece) {
					checkPieces.Add (checkPiece);
				}
				if (checkPiece && checkPiece.State == State) {
					hit = true;
					break;
				}
			}
			if(hit){
				for(int i=0;i<checkPieces.Count;i++){
				checkPieces [i].GimmickDamage (Container);
				}
			}

			Skill1 ();
		}
		/// <summary>
		/// Same rule going down the column from y - 1 to 0. Nothing is hit unless a same-State
		/// piece ends the scan.
		/// </summary>
		private void Skill1(){
			int startPosX = (int)LastPos.x;
			int startPosY = (int)LastPos.y - 1;
			List<Piece> checkPieces = new List<Piece>();
			bool hit = false;
			for (int y = startPosY; y >= 0; y--) {
				Piece checkPiece = PieceManager.PieceMap [startPosX * Grid.Width + y];
				if (checkPiece) {
					checkPieces.Add (checkPiece);
				}
				if (checkPiece && checkPiece.State == State) {
					hit = true;
					break;
				}
			}
			if (hit) {
				for (int i = 0; i < checkPieces.Count; i++) {
					checkPieces [i].GimmickDamage (Container);
				}
			}
		}
		#region MoveAnimation
		/// <summary>
		/// pos 0 to 3 picks up, down, left or right. A target outside checkArea, or holding a
		/// non-plain piece, sets yakuCheck. The check after the 0.2 s wait lets a block found by
		/// another instance during that time cancel this move and restore Ready.
		/// </summary>
		private IEnumerator MoveYakuza () {
			if (yakuCheck)
				yield break;
			if (pos == 0) {
				nextPos = LastPos + UnityEngine.Vector3.up;
			} else if(pos == 1) {
				nextPos = LastPos + UnityEngine.Vector3.down;
			} else if(pos == 2) {
				nextPos = LastPos + UnityEngine.Vector3.left;
			} else {
				nextPos = LastPos + UnityEngine.Vector3.right;
			}

			if (PieceManager.checkArea (nextPos)) {
				PieceManager.gimSwapTime = 0.1f;
				yield return new WaitForSeconds (PieceManager.gimSwapTime);
				Piece gim = PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
				if (!gim || (gim && gim.pieceClass == PieceManager.PieceClass.UsualPiece) ) {
					Situation = PieceManager.PieceSituation.Moving;
					yield return new WaitForSeconds (0.2f);
					if(yakuCheck){
						Situation = PieceManager.PieceSituation.Ready;
						yield break ;
					}
					PieceManager.SwapGimmickPiece (Container, Position, nextPos, 0.5f);
					EndSwapAnimation (0.5f);
				} else {
					yakuCheck = true;
				}
			} else {
				yakuCheck = true;
			}
		}
		private void DamageIdleReturn () {
			bossChild.Damage (Hp, false);
		}
		private void BossAnimation(){
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger ();
		}
		#endregion

		public override void AnimCallFunc (int param) {
			if (param == 8003) {
				// Both line attacks use the current LastPos. Afterwards the Action state set in
				// BossAnimation is released.
				Skill0 ();
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
			}
		}
	}
}
