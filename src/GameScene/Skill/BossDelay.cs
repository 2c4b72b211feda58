/*
 * Delays boss pieces. Act keeps the value in n and starts a shake animation, and each per-piece
 * callback raises that boss and calls SkillWait(n). FinishSkill restores the Playing state, hides
 * the mask and clears isSkillLaunch.
 */
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class BossDelay : RandomSubSkill
	{
		private int n;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].isBoss;
		}

		public override void Act(int i)
		{
			n = i;
			SkillAnimationmanager.GetComponent<AnimationManager>().GimmickShakeSkill(xs, x, this);
		}

		public override int GetNumber(int n)
		{
			return Grid.width * Grid.height;
		}

		public override void AfterEachAnimation(int i)
		{
			// Here i is a board position passed back by the shake animation, not an index into xs;
			// -1 is skipped.
			if (i != -1)
			{
				UnityEngine.Debug.Log(i);
				SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(i);
				PieceManager.PieceMap[i].SkillWait(n);
			}
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
