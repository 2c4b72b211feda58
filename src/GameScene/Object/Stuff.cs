/*
 * Runs a single-hit gimmick that, when destroyed, looks for a random hotel piece, leaves its list
 * and eases over to it. Animation event 99 then steps it along increasing y from the hotel's
 * LastPos while the cells are floor. At the first blocked cell it damages the hotel and
 * disappears. With no hotel it runs the target check and is destroyed only when that check returns
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

using GameScene.Manager;
using GameScene.Utility;
namespace GameScene.Object{
	public class Stuff : Gimmick{
		Piece tree;
		int stuffPos;
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{

		}
		public override void SkillDelete ()
		{
			DamageProcess ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess ();
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}
		public override void Damage (int matchX, int matchY)
		{
			DamageProcess ();
		}

		void DamageProcess(){
			if (dead) {
				return;
			}
			dead = true;
			PlaySound (1, Acquisition-1);
			if(CheckTree())return;
			if(Container.CheckTarget (true, 0, false, false))return;
			Container.ScaleAndDestroy (false, false, .3f);
		}

		bool CheckTree(){
			List <Piece> lp = PieceManager.GetRandomPiece (PieceManager.PieceState.hotel, 1, false, 6);
			if (lp.Count > 0) {
				PlaySound (0, 2);
				tree = lp [0];
				Container.RemoveFromList ();
				Util.MoveToEase (Container, lp [0].Position, 1f, -2f);
				return true;
			}
			return false;
		}
			
		void Die(){
			if(tree){
				PlaySound (1, 2);
				tree.GimmickDamage (Container);
			}
			Container.ScaleAndDestroy (false, false, .3f);
		}
		public override void AnimCallFunc (int i)
		{
			if (i == 99) {
				CheckStuff ();
			}
		}
		void CheckStuff(){
			stuffPos++;
			int num = (int)tree.LastPos.x * Witdh + (int)tree.LastPos.y;
			// The cell index must stay inside PieceMap and the y offset inside Witdh, or gim is
			// null and Die runs; for example, LastPos (2,7) with Witdh 9 moves to y 8 on the first
			// step and dies on the second.
			Piece gim = num + stuffPos < PieceManager.PieceMap.Length && (int)tree.LastPos.y + stuffPos < Witdh ? PieceManager.PieceMap [num+stuffPos] : null;
			Vector3 posi = new Vector3 (tree.LastPos.x, tree.LastPos.y + stuffPos);
			if (num < 81 && gim && gim.state == PieceManager.PieceState.floor){
				PlaySound (0, 3);
				Util.MoveToEase (Container, posi, 1f, -2f);
			}else{
				Die ();
			}
		}
	}
}
