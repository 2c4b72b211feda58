/*
 * Runs a sloth gimmick that, once its wait counter runs out, yawns at each end of turn and,
 * through animation events, puts one ready normal piece to sleep. sozai[4] holds the wait turns
 * set by SkillWait; while it is above 0, EndOfTurn only counts it down.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;
namespace GameScene.Object{
	public class Sloth : Gimmick{
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
	 	{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(12);
	 	}
		public override void BeginOfTurn ()
		{
		}
		public override void EndOfTurn ()
		{
			if(sozai [4] > 0){
				sozai [4]--;
			}else{
				PlaySound (0, 0);
				Situation = PieceManager.PieceSituation.Moving;
				Animator.SetTrigger ("SlothAkubi");
			}
		}
		public override void SkillWait (int round)
		{
			// For example, round 2 stores 3, so the next three EndOfTurn calls only count down and
			// the fourth one yawns.
			sozai [4] = round + 1;
			Debug.Log ("スキルWait");
		}
		public override void AnimCallFunc (int param)
		{
			switch(param){
			case 1:
				MakeSleep ();
				break;
			case 2:
				Render.sprite = mySprites [1];
				break;
			case 3:
				Animator.SetTrigger("SlothShake");
				break;
			case 4:
				Render.sprite = mySprites [0];
				break;
			}
		}
		public void MakeSleep(){
			// Takes up to three random normal pieces and sleeps only the first that is Ready, so a
			// single yawn affects at most one piece.
			List<Piece> listX = PieceManager.GetRandomPiece (PieceManager.PieceState.normal, 3, true, 6);
			for (int i = 0; i < listX.Count; i++) {
				if(listX[i] && (listX[i].situation == PieceManager.PieceSituation.Ready)){
					listX[i].ChangeState (PieceManager.PieceState.sle, listX[i].type,1);
					break;
				}
			}
			// Returns to Ready after EndOfTurn set Moving for the yawn.
			Situation = PieceManager.PieceSituation.Ready;
			Render.sprite = mySprites [1];
		}
		public void SlothAkubi(){
			Render.sprite = mySprites [0];
		}
		public void SlothShake(){
			Animator.SetTrigger("SlothShake");
		}
		public void SlothSleep(){
			Render.sprite = mySprites [1];
		}
	}
}
