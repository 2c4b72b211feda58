/*
 * Adds EffectValue percent of the current puzzle score as a bonus, using integer arithmetic.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>現在のパズルスコアに応じてスコアを追加する</summary>
	public class NewScoreIncrease:SubSkill {
		/// <summary>効果開始時に行う効果内容</summary>
		protected override void BeginAction(){
			int Score = GameManager.action.PuzzleScore;
			// Multiplying before dividing keeps precision; e.g. score 1234 at 15 gives 18510 / 100
			// = 185.
			Score = (Score * EffectValue) / 100;
			this.ScoreIncrease(Score, true);
		}
	}
}
