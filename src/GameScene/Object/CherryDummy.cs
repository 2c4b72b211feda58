/*
 * Acts for another piece: the first non-null gimmick hit binds that piece and copies its State.
 * Later gimmick, match and power damage are forwarded to it. Before binding, match and power
 * damage do nothing.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;

public class CherryDummy : Gimmick {
	Piece piece;

	public CherryDummy(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
	}

	//ダブルでダメージを食らったらおかしなことになるのでPowerとダメージを等価に
	public override void PowerDamage(PieceManager.PieceState powerState){
		if (piece) {
			piece.PowerDamage (powerState);
		}
	}

	public override void GimmickDamage(Piece gim = null){
		// Binding happens once; after that, even hits from the bound piece are forwarded.
		if (!piece && gim) {
			piece = gim;
			State = gim.State;
			subPiece = new List<Piece> ();
			subPiece.Add (gim);
		} else if (piece) {	
			piece.GimmickDamage (gim);
		}
	}

	public override void Damage(int matchX,int matchY){
		if(piece){
			piece.Damage (matchX,matchY);
		}
	}
}
}
