/*
 * Watches pieces of state Tg[0] on the board, and BeginOfTurn stores how many there are in
 * sozai[0]. Each gimmick hit from such a piece recounts them. Once the marked ones (acquisition
 * not 0) reach half the stored count, it shows a halfway sprite. Once no unmarked one is left it
 * completes, and kansei makes completion happen once.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;

public class CherryBlossom : Gimmick {
	private bool kansei;

	public CherryBlossom(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		Render.sprite = mySprites [0];
	}

	public override void GimmickDamage(Piece gim = null){
		if (gim) {
			if ((int)gim.State == Tg[0]) {
				Damage ();
			}		
		}
	}

	public override void Damage(int matchX, int matchY){
		// Match damage only plays a sound.
		PlaySound (0, 0);
	}

	public override void BeginOfTurn(){
		List<Piece> p = PieceManager.GetRandomPiece ((PieceManager.PieceState)Tg [0], 81,false,6);
		if (p.Count > 0) {
			sozai [0] = p.Count;
		} else {
			sozai [0] = 0;
		}
	}

	private void Damage(){
		// A zero count from BeginOfTurn blocks progress until a later turn finds pieces.
		if (kansei || sozai[0] == 0) {
			//Hpが０か完成済みなら
			return;
		}
		//盤面上から花びらを探し出す
		List<Piece> p = PieceManager.GetRandomPiece ((PieceManager.PieceState)Tg [0], 81,false,6);
		bool r = false;
		int m = 0;
		for (int i = 0; i < p.Count; i++) {
			if (p [i]) {
				if (p [i].acquisition == 0) {
					r = true;
				} else {
					//マーク花びら
					m++;
				}
			}
		}
		//見つかったら
		if (r) {
			//タイム表示（√残りの半分を超えたら花びらを表示する
			if (sozai [0] > 0 && m >= sozai [0] / 2) {
				Render.sprite = mySprites [1];
				PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
			}
		} else {
			//完成
			//ベリーパーティクル
			PieceManager.action.InstantiateParticle (Position,Pa[1],-5,null);
			//ちりんちりん！
			PlaySound (1, 1);
			Render.sprite = mySprites [2];
			//列消し
			Container.CheckTarget (false,Id,true, true);
			kansei = true;
		}
	}
}
}
