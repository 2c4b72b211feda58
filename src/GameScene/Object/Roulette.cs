/*
 * Match damage starts a roulette unless one is already running. It plays particle Pa[0], a sound
 * and the BeamDropActivate trigger, and after 0.1 s draws one coin type and passes it with
 * particle Pa[1] to GetNearMaseXPiece, targeting normal pieces near the gimmick. The inProcess
 * flag blocks restarts until the coroutine ends or the next turn begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Manager;

namespace GameScene.Object
{
	public class Roulette : Gimmick {

		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			inProcess = false;
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(3);
		}

		public override void BeginOfTurn(){
			inProcess = false;
		}

		public override void EndOfTurn(){
		}

		public override void Damage(int matchX,int matchY){
			if (!inProcess) {
				RouletteBegin();
			}
		}

		public void RouletteBegin(){
			inProcess = true;
			PieceManager.action.InstantiateParticle (Position, Pa [0]);

			PlaySound (0,0);
			Animator.SetTrigger("BeamDropActivate");
			Container.runCortian(RouletteWaitCo);
		}

		IEnumerator RouletteWaitCo(){
			yield return wait;
			PieceManager.action.GetNearMaseXPiece (LastPos, PieceManager.PieceState.normal, 1, 3, CoinType, Pa [1]);
			inProcess = false;
		}

		int CoinType{
			get {
				// r runs 0–99: below 5 gives Tg[2] (5%), 5–19 gives Tg[1] (15%) and the rest give
				// Tg[0] (80%).
				int r = Random.Range (0, 100);
				if (r < 5) {//5
					return Tg [2];
				} else if (r < 20) {//15
					return Tg [1];
				} else {//80
					return Tg [0];
				}
			}
		}

		bool inProcess;
		/// <summary>
		/// One cached wait object is reused by every run.
		/// </summary>
		WaitForSeconds wait = new WaitForSeconds(0.1f);
	}
}
