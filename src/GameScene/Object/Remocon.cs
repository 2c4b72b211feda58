/*
 * Boss-linked gimmick that registers with its bossChild on init. Skill, power and match damage
 * each cost one Hp, show particle Pa[0], play one of three random hit sounds and report the new Hp
 * to bossChild. They then hit every board piece whose state equals Tg[0]. At end of turn, while
 * Container.limit is positive, it steps once into a random free neighbouring cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Manager;
namespace GameScene.Object
{
	public class Remocon : Gimmick {

		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			bossChild.Init(this);
		}

		public override void SkillDamage(){
			Damage();
		}

		public override void SkillDamage(int num){
			Damage();
		}

		public override void PowerDamage(PieceManager.PieceState powerState){
			Damage();
		}

		/// <summary>
		/// Left empty, so hits from other gimmicks do not reduce Hp or trigger Skill0.
		/// </summary>
		public override void GimmickDamage(Piece gim = null){
		}

		public override void Damage(int matchX,int matchY){
			Damage();
		}
			
		public override void BeginOfTurn(){
		}

		public override void EndOfTurn(){
			if(Container.limit>0){
			Container.runCortian(MakiMove);
			}
		}

		void Damage(){
			Hp -= 1;
			PieceManager.action.InstantiateParticle (Position, Pa [0]);

			int r = UnityEngine.Random.Range (0, 3);
			PlaySound(0,r);
			DamageIdleReturn();
			Skill0(1);

		}

		void Skill0(int num){
			Piece p = PieceManager.PieceMap [0];
			bool put = false;
			// Scans all 81 cells by index. The extra sound plays once if at least one matching
			// piece was hit.
			for (int i = 0; i < 81; i++) {
				p = PieceManager.PieceMap [i];
				if (p && (int)p.state == Tg[0]) {
					p.GimmickDamage (Container);
					put = true;
				}
			}
			if (put) {
				PlaySound (0, 3);
			}
		}

		IEnumerator MakiMove(){
			Situation = PieceManager.PieceSituation.Moving;
			int t = 0;
			// Takes at most one successful step. An occupied, non-dropping neighbour is skipped
			// with continue and another random neighbour is drawn, while the nil result (no free
			// neighbour) ends the loop.
			while(t < 1){
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos,true);
				if (nextPos != PieceManager.nilVector3) {
					PieceManager.gimSwapTime = 0.1f;
					Piece next = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if(next == null || (next != null && next.drop)){
						PieceManager.SwapGimmickPiece (Container, Position, nextPos, 0.4f);
					}else{
						continue;
					}
					t++;
					yield return new WaitForSeconds(0.1f+0.3f+0.02f);
				}else{
					break;
				}
			}
			// Resets to Ready only if nothing else changed the situation while it moved.
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}

		void DamageIdleReturn(){
			bossChild.Damage(Hp, true);
		}
	}

}
