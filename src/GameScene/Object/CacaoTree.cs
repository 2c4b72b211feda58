/*
 * Runs a two-stage cacao tree fed by cacao_sozai pieces. Each stage needs both counters, which
 * start at 3, brought to zero, and each piece's acquisition picks which counter drops. Finishing
 * stage one (cacao_tree0) builds a floor piece in the next map cell and resets the counters for
 * stage two (cacao_tree1); finishing stage two marks the tree hotel_finish. sozai[2] records the
 * stage reached, 1 or 2, so that SaveDataFukki can rebuild the floor and state. After finishing,
 * match damage or a skill action spawns piece 326 one row up; before that it only plays a sound.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class CacaoTree : Gimmick {
	private HotelNumRender hotelNum;
	private SpriteRenderer floorRender;

	public CacaoTree(){
	}
	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		sozai [0] = 3;
		sozai [1] = 3;
		GameObject par = PieceManager.action.InstantiateParticle (Position,217,-5,Animator.transform);
		if (par) {
			par.transform.localPosition = new Vector3 (0.3f, -0.255f, -1);
			hotelNum = par.GetComponent<HotelNumRender> ();
			if (hotelNum) {
				hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
			}
		}
	}

	public override void SaveDataFukki(){
		if (hotelNum) {
			hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
		}
		if (sozai [2] == 1 || sozai [2] == 2) {//ハイド状態なら
			if (hotelNum) {
				hotelNum.GoUp ();
				hotelNum.Active ();
				hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
			}
			Piece floor = PieceManager.PieceMap [(int)(LastPos.x * Grid.Width + LastPos.y + 1)];
			// The floor is rebuilt from piece data 176, the same id HotelUp uses when it first
			// creates it.
			floor.ChooseClass (floor.Position, PieceDataManager.GetPieceData (176), true, true);
			floorRender = floor.render;
			if (sozai [2] == 1) {
				floor.render.sprite = mySprites [2];
				State = PieceManager.PieceState.cacao_tree1;
			} else if (sozai [2] == 2) {
				floor.render.sprite = mySprites [4];
				State = PieceManager.PieceState.cacao_tree1;
				if (hotelNum) {
					hotelNum.Delete ();
				}
				State = PieceManager.PieceState.hotel_finish;
			}
		}
	}

	public override void GimmickDamage(Piece gim = null){
		if (!gim || gim.State != PieceManager.PieceState.cacao_sozai) {
			//ゴミです
			return;
		}
		if (State == PieceManager.PieceState.hotel_finish) {
			//もう終わってる
			return;
		}
		if (gim.acquisition == 0) {
			sozai [0]--;
			PieceManager.action.InstantiateParticle (Position,228,-5,null);
		} else {
			sozai [1]--;
			PieceManager.action.InstantiateParticle (Position,227,-5,null);
		}
		HotelUp ();
	}

	public override void Damage(int matchX,int matchY){
		CreateCacao ();
	}

	public override void SkillAction(){
		CreateCacao ();
	}

	private void HotelUp(){
		if (hotelNum) {
			hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
			if (sozai [0] <= 0) {
				hotelNum.Fade (0);
			}
			if (sozai [1] <= 0) {
				hotelNum.Fade (1);
			}
		}
		//カカオの木状態
		if(sozai[0] <= 0 && sozai[1] <= 0 && State == PieceManager.PieceState.cacao_tree0){
			Render.sprite = mySprites [1];
			// The cell is LastPos.x * Grid.Width + LastPos.y + 1, one step along y. For example,
			// with a width of 9 and LastPos (2,4) it is 2*9+4+1 = 23.
			Piece floor = PieceManager.PieceMap [(int)(LastPos.x * Grid.Width + LastPos.y + 1)];
			//隣にボスやおともがいる場合は床を生成しない
			if(floor){
				// With a boss or friend in that cell, the tree stays in cacao_tree0 with both
				// counters at or below zero. Each later bean then lowers a counter further and
				// tries this check again.
				if(floor.isBoss || floor.isFriend){
					return;
				}
			}
			Vector3 pos = new Vector3 (0, 1);
			//マネージャーでPieceを生成
			Piece p = PieceManager.CreateGimmickAtOutOfRange(176,Animator.transform);
			p.Position = pos;
			p.LastPos = pos;
			//Archを生成する際に、以前の床をどうにかする
			floor = PieceManager.PieceMap [(int)(LastPos.x * Grid.Width + LastPos.y + 1)];
			// The new floor takes over the map cell first, and the piece that was there is deleted
			// only after it is out of the map.
			PieceManager.PieceMap [(int)(LastPos.x * Grid.Width + LastPos.y + 1)] = p;
			if (floor) {
				floor.Delete ();
			}
			floorRender = p.render;
			PieceManager.action.InstantiateParticle (new Vector2(Position.x,Position.y+1),238,-5,null);
			floorRender.sprite = mySprites [2];
			// The counters reset to 3 here, so the stage-two check below cannot pass in this same
			// call; stage two needs three more beans of each kind.
			sozai [0] = 3;
			sozai [1] = 3;
			sozai [2] = 1;
			PlaySound (0, 2);
			if (hotelNum) {
				hotelNum.GoUp ();
				hotelNum.Active ();
				hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
			}
			State = PieceManager.PieceState.cacao_tree1;
		}
		if (sozai [0] <= 0 && sozai [1] <= 0 && State == PieceManager.PieceState.cacao_tree1) {
			//箱を下す
			floorRender.sprite = mySprites[3];
			PieceManager.action.InstantiateParticle(new Vector2(Position.x,Position.y+1),226,-5,null);
			floorRender.sprite = mySprites [4];
			sozai [2] = 2;
			PlaySound (0, 3);
			if (hotelNum) {
				hotelNum.Delete ();
			}
			State = PieceManager.PieceState.hotel_finish;
		}
	}

	private void CreateCacao(){
		// Before hotel_finish any hit only plays a sound, so no cacao is spawned.
		if (State != PieceManager.PieceState.hotel_finish) {
			PlaySound (1, 0);
			return;
		}
		PieceManager.action.InstantiateParticle (Position,229,-5,null);
		PlaySound (1, 1);
		PieceManager.action.InstantiateParticle (new Vector2 (Position.x, Position.y + 1),83,-5,null);
		Piece st = PieceManager.CreateGimmickAtOutOfRange (326, GridManager.create.GetPieceParent);
		// The new piece is placed one row above LastPos, in the local space of the piece parent.
		st.transform.localPosition = new Vector3 (LastPos.x,LastPos.y+1);
		st.CheckTargetDie (true,0,1);
	}
}
}
