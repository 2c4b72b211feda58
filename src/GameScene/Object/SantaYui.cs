/*
 * Friendly boss-linked piece: init marks its container as a friend and passes its Hp and 5 to
 * bossChild. Every damage path costs one Hp, plays two sounds and reports the Hp to bossChild. A
 * hit while no attack is pending sets Action and fires the child trigger. The animation then calls
 * back with 8003, which converts one to three random normal pieces into piece data 252, leaves
 * Action and re-arms the attack. At each end of turn it steps once into a random free neighbour,
 * with no limit check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Manager;
namespace GameScene.Object
{
	public class SantaYui : Gimmick {

		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			Container.isFriend = true;
			bossChild.Init(this);
			bossChild.SetHp(Hp,5);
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

		public override void GimmickDamage(Piece gim = null){
			Damage();
		}

		public override void Damage(int x,int y){
			Damage();
		}

		public override void BeginOfTurn(){
		}

		public override void EndOfTurn(){
			Container.runCortian(MakiMove);
		}

		bool attack;
		void Damage(){
			Hp -= 1;
			PlaySound(0, 0);
			PlaySound(1,1);
			bossChild.Damage(Hp);
			// Hits between the trigger and the 8003 callback still cost Hp but do not start
			// another attack.
			if (!attack) {
				attack = true;
				BossAnimation ();
			}
		}
			
		void Skill0(){
			// Integer Range(1, 4) yields 1, 2 or 3 pieces.
			int num = UnityEngine.Random.Range (1, 4);
			List<Piece> p = PieceManager.GetRandomPiece (PieceManager.PieceState.normal, num, true, 6);
			for (int i = 0; i < p.Count; i++) {
				if(p[i]){
					PieceManager.action.InstantiateParticle (p[i].Position, 74, -5, null);
					p [i].ChooseClass (Vector2.zero, PieceDataManager.GetPieceData (252));
				}
			}
		}

		IEnumerator MakiMove(){
			Situation = PieceManager.PieceSituation.Moving;
			int t = 0;
			// Takes at most one step. An occupied, non-dropping neighbour is skipped and another
			// drawn, while no free neighbour ends the loop.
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
			// Ready is set only if the piece is still Moving, so an attack that set Action
			// meanwhile is not cut short.
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}

		void DamageIdleReturn(){
			bossChild.Damage(Hp);
		}

		void BossAnimation(){
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger ();
		}

		public override void AnimCallFunc(int param){
			if (param == 8003) {
				PieceManager.action.InstantiateParticle (Position, 74, -40, null);
				PlaySound (0, 2);
				Skill0();
				// Only leaves Action; any other state set meanwhile is kept, and the attack flag
				// is cleared either way.
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
			}
		}
	}

}
