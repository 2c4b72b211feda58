/*
 * Runs a data-driven gimmick with no behaviour of its own. Each override looks up a fixed slot
 * number in info and, if present, passes that slot's funcValue to
 * PieceManager.action.ReadPieceAction along with Container and the call's arguments. Slots run
 * from 0 for init to 18 for EndMoving, and CallOtherBaseFunction uses its param as the slot. info
 * is loaded once in InitProcessInside, and every callback does nothing while info is null or lacks
 * its key.
 */
using UnityEngine;
using GameScene.Manager;
using System;
using System.Collections.Generic;

namespace GameScene.Object{
	public class SuperPiece : Gimmick{
		/// <summary>
		/// Keyed by callback slot; InitProcessInside overwrites it, leaving null when
		/// superPieceData has no entry for the resolved id.
		/// </summary>
		public Dictionary<int, PieceManager.pieceFuction> info = new Dictionary<int, PieceManager.pieceFuction> ();
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			int iii = Id;
			// Follows equalPieceAction as an alias chain until a lookup yields 0, then loads data
			// for the last non-zero id; for example, Id 10 mapping to 20, with 20 unmapped, loads
			// the data for 20.
			while (true) {
				int num = iii;
				PieceDataManager.read.equalPieceAction.TryGetValue (iii, out iii);
				if (iii == 0) {
					PieceDataManager.read.superPieceData.TryGetValue (num, out info);
					break;
				}

			}
			if (info == null) {
				Debug.LogError ("No GimmickInfo id:" + Id);
			}
			// Slot 0 runs at once during init, with zero coordinates and no other piece.
			if(info != null && info.ContainsKey(0) == true){
				PieceManager.action.ReadPieceAction (Container, 0, info[0].funcValue, 0, 0, null);
			}
		}
		public override void Damage (int x, int y)
		{
			if (info != null && info.ContainsKey (1) == true) {
				PieceManager.action.ReadPieceAction (Container, 1, info [1].funcValue, x, y, null);
			}
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			if (info != null && info.ContainsKey (2) == true) {
				// The power state is passed as its int value in the x argument.
				PieceManager.action.ReadPieceAction (Container, 2, info [2].funcValue, (int)powerState, 0,null);
			}
		}
		public override void GimmickDamage (Piece gim = null)
		{
			if (info != null && info.ContainsKey (3) == true) {
				PieceManager.action.ReadPieceAction (Container, 3, info [3].funcValue, 0, 0,gim);
			}
		}
		public override void SkillDamage ()
		{
			if (info != null && info.ContainsKey (4) == true) {
				PieceManager.action.ReadPieceAction (Container, 4, info [4].funcValue, 0, 0, null);
			}
		}
		public override void SkillDamage (int num)
		{
			// Repeats slot 4 num times instead of passing num, so num of 0 or less runs nothing.
			for (int i = 0; i < num; i++) {
				SkillDamage ();
			}
		}
		public override void SkillDelete ()
		{
			if (info != null && info.ContainsKey (5) == true) {
				PieceManager.action.ReadPieceAction (Container, 5, info [5].funcValue, 0, 0, null);
			}
		}
		public override void SkillAction ()
		{
			if (info != null && info.ContainsKey (6) == true) {
				PieceManager.action.ReadPieceAction (Container, 6, info [6].funcValue, 0, 0, null);
			}
		}

		public override void SkillWait (int num)
		{
			if (info != null && info.ContainsKey (7) == true) {
				// The wait round count is passed in the x argument.
				PieceManager.action.ReadPieceAction (Container, 7, info [7].funcValue,num, 0, null);
			}
		}
		public override void EndOfTurn ()
		{
			if (info != null && info.ContainsKey (8) == true) {
				PieceManager.action.ReadPieceAction (Container, 8, info [8].funcValue, 0, 0, null);
			}
		}
		public override void UnlimitedEndOfTurn ()
		{
			if (info != null && info.ContainsKey (9) == true) {
				PieceManager.action.ReadPieceAction (Container, 9, info [9].funcValue, 0, 0, null);
			}
		}
		public override void BeginOfTurn ()
		{
			if (info != null && info.ContainsKey (10) == true) {
				PieceManager.action.ReadPieceAction (Container, 10, info [10].funcValue, 0, 0, null);
			}
		}
		public override void AnimCallBack ()
		{
			if (info != null && info.ContainsKey (11) == true) {
				PieceManager.action.ReadPieceAction (Container, 11, info [11].funcValue, 0, 0, null);
			}
		}
		public override void AnimCallBack2 ()
		{
			if (info != null && info.ContainsKey (12) == true) {
				PieceManager.action.ReadPieceAction (Container, 12, info [12].funcValue, 0, 0, null);
			}
		}
		public override void AnimCallFunc (int param)
		{
			if (info != null && info.ContainsKey (13) == true) {
				// The animation parameter goes in x, so one slot-13 action handles every event
				// value.
				PieceManager.action.ReadPieceAction (Container, 13, info [13].funcValue, param, 0, null);
			}
		}
		public override void FinishMove ()
		{
			if (info != null && info.ContainsKey (14) == true) {
				PieceManager.action.ReadPieceAction (Container, 14, info [14].funcValue, 0, 0, null);
			}
		}
		public override void SaveDataFukki ()
		{
			if (info != null && info.ContainsKey (15) == true) {
				PieceManager.action.ReadPieceAction (Container, 15, info [15].funcValue, 0, 0, null);
			}
		}
		public override void EndSetFukki ()
		{
			if (info != null && info.ContainsKey (16) == true) {
				PieceManager.action.ReadPieceAction (Container, 16, info [16].funcValue, 0, 0, null);
			}
		}
		public override void EndCreateGrid ()
		{
			if (info != null && info.ContainsKey (17) == true) {
				PieceManager.action.ReadPieceAction (Container, 17, info [17].funcValue, 0, 0, null);
			}
		}
		public override void EndMoving ()
		{
			if (info != null && info.ContainsKey (18) == true) {
				PieceManager.action.ReadPieceAction (Container, 18, info [18].funcValue, 0, 0, null);
			}
		}
		public override void CallOtherBaseFunction (int param)
		{
			// Any int is accepted as a slot, including 0 to 18, which other callbacks already use.
			if (info != null && info.ContainsKey (param) == true) {
				PieceManager.action.ReadPieceAction (Container, param, info [param].funcValue, 0, 0, null);
			}
		}
	}
}
