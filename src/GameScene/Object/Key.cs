/*
 * A key that checks whether the fixed gimmick under its last position is a capsuleHole, and calls
 * Container.KeyDie when it is. The check runs after a skill action, on an animation event, and
 * when a move finishes.
 */
using UnityEngine;
using System;

using GameScene.Manager;
using DG.Tweening;

namespace GameScene.Object{
	public class Key : Gimmick {
		public Key () : base (){}
		// Use this for initialization
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
		}
		
		// アクセスエリア
		public override void SkillAction(){//アニメーション終了時にホールが開いているか確認
			PlaySound (0, 0);
			Check();
		}
		
		public override void AnimCallFunc (int param) {
			Check ();
		}
		
		public override void FinishMove () {
			Check ();
		}
		
		private void Check () {
			FixGimmick fg = GimmickManager.fixGimmicks[(int)LastPos.x * Witdh + (int)LastPos.y];
			//カプセルホールがあり、開いているか。
			if(fg && fg.state == GimmickManager.FixGimmickState.capsuleHole ){
				Debug.LogWarning ( "Key is here" + Container.GetPieceUniqueId );
				Container.KeyDie();
			}
		}
	}
}
