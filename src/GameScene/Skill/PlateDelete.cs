/*
 * Removes fixed gimmicks in the board state. Chosen cells get gimmick-making particles and each is
 * lifted above the mask. SkillDelete then runs on every one still present, and the game returns to
 * Playing with the skill-launch flag cleared.
 */
using System;
using GameScene.Manager;


namespace GameScene.Skill
{
	public class PlateDelete : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			if (GimmickManager.fixGimmicks[i] == null)
				return false;
			
			return GimmickManager.fixGimmicks[i].state == GimmickManager.FixGimmickState.board;
		}

		public override void Act(int i)
		{
		    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override int GetNumber(int n)
		{
			// Takes n percent of x, rounded down: n = 30 and x = 10 give 3, while n = 5 and x = 10
			// give 0, which is raised to 1 below so that a nonzero n never yields 0.
			int tmpi = (int) Math.Floor((double) (n * x / 100f));
			if (tmpi == 0 && n != 0) tmpi = 1;
			return tmpi;
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickDown(xs, x);

			for (int i = 0; i < x; i++)
			{
				if (GimmickManager.fixGimmicks[xs[i]])
				{
					GimmickManager.fixGimmicks[xs[i]].SkillDelete();
				}
			}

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
