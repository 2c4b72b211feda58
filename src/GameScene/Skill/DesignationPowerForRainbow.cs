/*
 * Lets the player pick normal pieces and, in AfterAnimation after the jump animation started by
 * AfterChoose, turns each into a rainbow piece. FinishSkill then sets the state to Playing, hides
 * the screen mask and clears isSkillLaunch.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class DesignationPowerForRainbow: SubSkillNeedInput
	{
		private int[] xs;
		private int x;

		public DesignationPowerForRainbow()
		{
		}

		public override bool Chosen (int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap [num] != null && PieceManager.PieceMap [num].State == PieceManager.PieceState.normal;
		}

		/// <summary>
		/// The upper bound on picks is the number of non-empty cells whose piece is in the normal
		/// state.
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
			// x, not xs.Length, bounds the loop, because the stored array can be longer than the
			// number of picks.
			for (int i = 0; i < x; i++) {
				ChangeState (xs [i], PieceManager.PieceState.rainbow);
			}
			AudioManager.PlaySoundEffect (AudioManager.GameSe.rainbowGet, 1);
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
