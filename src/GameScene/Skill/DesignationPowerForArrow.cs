/*
 * Turns player-picked normal pieces into arrow pieces. Chosen and MaxGettable limit picks to
 * pieces in the normal state, and AfterChoose stores the picks and starts a jump animation that is
 * handed this skill. AfterAnimation then converts each pick to a horizontal or vertical arrow, and
 * FinishSkill returns the game to Playing and clears the skill-launch flag.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class DesignationPowerForArrow: SubSkillNeedInput
	{
		/// <summary>
		/// Reference to the array passed to AfterChoose; only its first x entries are picks.
		/// </summary>
		private int[] xs;
		private int x;

		public DesignationPowerForArrow()
		{
		}

		public override bool Chosen (int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap [num] != null && PieceManager.PieceMap [num].State == PieceManager.PieceState.normal;
		}

		/// <summary>
		/// Counts the normal-state pieces on the whole grid, skipping empty cells; the result is
		/// zero when none qualify.
		/// </summary>
		public override int MaxGettable ()
		{
			int j = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++) {
				if (PieceManager.PieceMap [i] == null) {
					continue;
				}
				if (PieceManager.PieceMap [i].State == PieceManager.PieceState.normal) {
					j++;
				}
			}
			return j;
		}

		public override void AfterChoose (int[] chosen, int num)
		{
			xs = chosen;
			x = num;
			SkillAnimationmanager.GetComponent<AnimationManager> ().PieceJump (chosen, num, this);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++) {
				// Range(0, 2) yields 0 or 1, so each pick becomes either arrow type with equal
				// chance.
				if (UnityEngine.Random.Range (0, 2) == 0) {
					ChangeState (xs [i], PieceManager.PieceState.arrowHorizontal);
				} else {
					ChangeState (xs [i], PieceManager.PieceState.arrowVertical);
				}
			}
			AudioManager.PlaySoundEffect (AudioManager.GameSe.yajirushiGet, 1);
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
