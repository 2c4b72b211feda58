/*
 * Counts down two totals that start at 5, one lowered by milk pieces and one by flour pieces, and
 * shows them on a number display created as a particle under the animator. GimmickDamage lowers a
 * count and HotelUp redraws both and checks them. Once both reach zero in the bowl state, the
 * piece switches to hotel_finish. Only after that do skill actions, skill damage and skill
 * deletion turn it into piece data 347 through the private Damage; match Damage only plays a
 * sound.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class Bowl : Gimmick {
	private HotelNumRender hotelNum;
	private SpriteRenderer floorRender;

	public Bowl(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		sozai [0] = 5;
		sozai [1] = 5;
		GameObject par = PieceManager.action.InstantiateParticle (Position, 239, -5, Animator.transform);
		if (par) {
			par.transform.localPosition = new Vector3 (-0.05f, 0.444f, -1);
			// hotelNum stays null if the particle or its component is missing, and every later
			// display call checks it first.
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
	}

	public override void GimmickDamage(Piece gim = null){
		if (!gim || gim.State != PieceManager.PieceState.milk && gim.State != PieceManager.PieceState.flour) {
			//ゴミです
			return;
		}
		if (State == PieceManager.PieceState.hotel_finish) {
			//もう終わってる
			return;
		}
		if (gim.State == PieceManager.PieceState.milk) {
			// Milk lowers sozai[1] and flour lowers sozai[0]. For example, five flour hits take
			// sozai[0] from 5 to 0 and fade its digit, but the bowl does not finish until five
			// milk hits follow.
			sozai [1]--;
			PieceManager.action.InstantiateParticle (Position,244,-5,null);
		} else {
			sozai [0]--;
			PieceManager.action.InstantiateParticle (Position,245,-5,null);
		}
		HotelUp ();
	}

	public override void Damage(int matchX,int matchY){
		if (State == PieceManager.PieceState.hotel_finish) {
			PlaySound (1, 2);
		} else {
			PlaySound (1,0);
		}
	}

	public override void SkillAction(){
		Damage ();
	}

	public override void SkillDamage(){
		Damage ();
	}

	public override void SkillDelete(){
		Damage ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
	}

	private void HotelUp(){
		if (hotelNum) {
			// The display shows the current sozai values, so the shown number and the stored count
			// stay the same after each hit.
			hotelNum.RenderSpriteNum (sozai [0], sozai [1]);
			if (sozai [0] <= 0) {
				hotelNum.Fade (0);
			}
			if (sozai [1] <= 0) {
				hotelNum.Fade (1);
			}
		}
		// Setting hotel_finish here makes GimmickDamage return early from then on, so the counts
		// stop changing.
		if(sozai[0] <= 0 && sozai[1] <= 0 && State == PieceManager.PieceState.bowl){
			Render.sprite = mySprites [1];
			PlaySound (0, 0);
			PieceManager.action.InstantiateParticle (Position,246,-5,null);
			if (hotelNum) {
				hotelNum.Delete ();
			}
			State = PieceManager.PieceState.hotel_finish;
		}
	}

	private void Damage(){
		// Before the bowl is finished, skill hits do nothing here.
		if (State != PieceManager.PieceState.hotel_finish) {
			return;
		}
		PieceManager.action.InstantiateParticle (Position,247,-5,null);
		PlaySound (2, 3);
		Container.ChooseClass (Position, PieceDataManager.GetPieceData (347), false, false);
	}
}
}
