/*
 * A gimmick that shows one of three acquisition values, changed every turn, and scores hits from
 * onpu gimmicks that carry the same value. A matching hit adds 1 to 9 to the count in sozai[0] and
 * calls CheckTarget once per point. When the piece-clear target for this Id is at zero or below,
 * it also calls CheckTargetDie. DynaCount shows sozai[0] capped at 99 and runs again on
 * SaveDataFukki.
 */
using UnityEngine;
using System;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class KaraokeMachine : Gimmick {
		public KaraokeMachine () : base (){
			
		}
		DynaNumRender dynaRender = null;
		int target = -1;
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			dynaRender = PieceManager.action.InstantiateParticle (Position,Pa[0], -5f, Animator.transform).GetComponent<DynaNumRender>();
			DynaCount ();
			Acquisition = UnityEngine.Random.Range (0,3);
			Render.sprite = mySprites[Acquisition];
			dynaRender.noImgae(false);
		}
		// アクセスエリア
		public override void SaveDataFukki(){
			DynaCount ();
		}
		public override void Damage(int x,int y){
			PlaySound (0, 0);
		}
		public override void GimmickDamage(Piece gim = null){
			if(!gim || gim.State != PieceManager.PieceState.onpu){
				return;
			}
			if(gim.acquisition == Acquisition){
				Damage ();
			}
		}
		private void Damage(){
			PieceManager.action.InstantiateParticle (Position,Pa[1], -5f);
			Render.sprite = mySprites[3];
			dynaRender.noImgae(true);
			PlaySound (1, 1);
			// Range(1,10) gives 1 to 9. A draw of 4 adds 4 to sozai[0] and calls CheckTarget four
			// times.
			int randomNum = UnityEngine.Random.Range (1,10);
			sozai [0] += randomNum;
			for(int i=0;i<randomNum;i++){
				Container.CheckTarget(false,Id,true,true);
			}
			DynaCount ();
			if(GameManager.action._clearType == GameManager.ClearType.PIECE){
				for(int i=0;i<GameManager.action.TargetScores.Length;i++){
					if(Id == GameManager.action.TargetScores[i].targetID){
						target = GameManager.action.TargetScores[i].disappearVal;
					}
				}
			}
			// target stays -1 unless the clear type is PIECE and a target has this Id, so the
			// finish runs only then.
			if(target != -1 && target <= 0){
				PlaySound (2, 2);
				PieceManager.action.InstantiateParticle (Position,Pa[3], -5f);
				Container.CheckTargetDie(true,0,1);
			}
		}
		public override void EndOfTurn(){
			PieceManager.action.InstantiateParticle (Position,Pa[2], -5f);
			dynaRender.noImgae(false);
			int num = Acquisition;
			// Redrawing until the value differs makes every turn switch to one of the other two
			// values.
			while (num == Acquisition) {
				num = UnityEngine.Random.Range (0,3);
			}
			PlaySound (3, 3);
			Acquisition = num;
			Render.sprite = mySprites[Acquisition];
		}
		private void DynaCount(){
			int count = sozai[0];
			if(count > 99){
				count = 99;
			}
				
			if(dynaRender){
				dynaRender.RenderSpriteNum (count,true);
			}
		}
	}
}
