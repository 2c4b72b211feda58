/*
 * Rearranges the board when started, calling PieceShuffle when IsPieceMatchOccur is false and
 * PieceRepositioning when it is true.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>盤面のパーツを並べ替える</summary>
	public class PieceShuffle: SubSkill {
		[SerializeField] private bool IsPieceMatchOccur;
		/// <summary>効果開始時に行う効果内容</summary>
		protected override void BeginAction() {
			if(!IsPieceMatchOccur){
				this.PieceShuffle();
        	}else{
				this.PieceRepositioning();
			}
		}
	}

}
