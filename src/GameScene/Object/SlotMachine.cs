/*
 * Runs a slot-style gimmick that moves its own face through four values on each hit and fires a
 * board skill when every linked slot shows the same face. On init it overlays a child piece whose
 * sprite is mySprites[1 + sozai[0]]. It also gathers into slotList every board piece with its own
 * State and Container.limit, and gives each a starting face equal to its list index mod 4. Each
 * hit advances sozai[0] and, while sozai[1] is 0, compares all slots. A full match locks them with
 * sozai[1] = 1, plays effects for three seconds, runs SlotEffect, then resets every slot to its
 * sozai[2] face and unlocks it. BeginOfTurn rebuilds slotList from a random pick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;
namespace GameScene.Object{
	public class SlotMachine : Gimmick{
		Piece child;
		bool isFukki;
		bool slotLoad;
		List<Piece> slotList = new List<Piece>();
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			InstanceImage ();
			LoadSlot ();
		}
		public override void AnimCallFunc (int param)
		{
			switch(param){
			case 5107:
				//チャイルドアニメーションしました
				sozai[0] = sozai[2];
				ChangeImage();
				break;
			}
		}

		/// <summary>
		/// Restores the face saved in sozai[3], which getDamage keeps equal to sozai[0] after every
		/// counted hit.
		/// </summary>
		public override void EndSetFukki ()
		{
			sozai[0] = sozai[3];
			ChangeImage();
		}
		public override void SkillDelete ()
		{
			getDamage ();
		}
		public override void SkillDamage ()
		{
			getDamage ();
		}
		public override void SkillDamage (int num)
		{
			getDamage ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			getDamage ();
		}
		public override void Damage (int matchX, int matchY)
		{
			getDamage ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			getDamage ();
		}
		public override void BeginOfTurn ()
		{
			ReloadSlot ();
		}

		public void getDamage(){
			// sozai[1] stays 1 while a matched set plays its effect, so hits are ignored until
			// WaitAndEffect clears it.
			if(sozai[1] == 1)return;
			// The face wraps 0→1→2→3→0, so a hit at face 3 sets it back to 0.
			sozai [0]++;
			if (sozai [0] > 3) {
				sozai [0] = 0;
			}
			sozai[3] = sozai[0];
			ChangeImage ();
			PieceManager.action.InstantiateParticle (Position, Pa[0], -5f);
			PlaySound (0, 0);

			if(sozai[1] == 0){
				CheckOtherSlots ();
			}
		}
		void InstanceImage(){
			child = PieceManager.CreateGimmickAtOutOfRange (326, Animator.transform, 0, 0);
			child.transform.localPosition = new UnityEngine.Vector3(0f,0f,-.1f);
			ChangeImage ();
		}

		void ChangeImage(){
			//プリセットの表示をかえる
			child.render.sprite = mySprites [1 + sozai [0]];
		}

		void CheckOtherSlots(){
			// Returns at the first slot that is missing or shows another face; an empty slotList
			// skips this loop and is treated as a match.
			for(int i = 0 ; i < slotList.Count;i++){
				if(slotList[i] && slotList[i].theOne.sozai[0] == sozai[0])
					continue;
				return;
			}
			for(int i = 0 ; i < slotList.Count;i++){
				if(slotList[i]){
					slotList[i].theOne.sozai[1] = 1;
				}
			}
			Container.runCortian (WaitAndEffect);
		}

		IEnumerator WaitAndEffect(){
			PlaySound (1, 1);
			// The face is read before the waits, so the particle choice and SlotEffect both use
			// the matched value.
			int effect = sozai [0];
			if (effect == 3) {
				PieceManager.action.InstantiateParticle(new UnityEngine.Vector3(4f,4f),Pa[2],-5f);
			} else {
				PieceManager.action.InstantiateParticle(new UnityEngine.Vector3(4f,4f),Pa[1],-5f);
			}
			yield return new WaitForSeconds(3f);
			SlotEffect (effect);
			yield return new WaitForSeconds(0.2f);
			for(int i = 0 ; i < slotList.Count;i++){
				if(slotList[i]){
					slotList[i].theOne.AnimCallFunc(5107);
					slotList[i].theOne.sozai[1] = 0;
				}
			}
		}

		void SlotEffect(int param){
			string skillName = string.Empty;
			int skillID = 0;
			// Faces 0 and 2 share skill ID 1 under different names, face 1 uses 2 and face 3 uses
			// 7; any other value leaves skillID at 0 and no skill runs.
			switch(param){
			case 0:
				skillName = "ran_bomb";
				skillID = 1;
				break;
			case 2:
				skillName = "ran_arrow";
				skillID = 1;
				break;
			case 1:
				skillName = "present";
				skillID = 2;
				break;
			case 3:
				skillName = "ran_rai";
				skillID = 7;
				break;
			}
			if (skillID > 0) {
				GameDebug.instance.skillName = skillName;
				GameDebug.instance.SkillNumber = skillID;
				GameDebug.instance.SkillAction ();
			}
		}

		void ReloadSlot(){
			slotList.Clear ();
			List<Piece> lp = PieceManager.GetRandomPiece (State, 81,false, 6);
			for (int i = 0; i < lp.Count; i++) {
				// Only pieces in the same Container.limit are kept, so slots in another limit
				// group are never compared.
				if(lp[i] && lp[i].limit == Container.limit)
					slotList.Add (lp [i]);
			}
			slotLoad = false;
		}

		void LoadSlot(){
			if (!slotLoad) {
				for (int i = 0; i < PieceManager.PieceMap.Length; i++) {
					Piece lp = PieceManager.PieceMap [i];
					if (lp && lp.State == State && lp.limit == Container.limit)
						slotList.Add (lp);
				}
			}
			for (int i = 0; i < slotList.Count; i++) {
				if (slotList [i]) {
					// Index mod 4 gives starting faces 0,1,2,3,0,…, so a set of two or more slots
					// never starts with all faces equal.
					slotList [i].theOne.sozai [2] = (i % 4);
					slotList [i].theOne.AnimCallFunc (5107);
				}
			}
		}
	}
}
