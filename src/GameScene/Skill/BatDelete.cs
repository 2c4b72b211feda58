/*
 * Removes koumori pieces picked at random by the RandomSubSkill base. Act plays a hit particle, or
 * the powerful-hit one when powerfulHit is set. Each finished animation raises its piece, and
 * AfterAnimation lowers them, calls SkillDelete on each and hands off to the "tra_dis" sub-skill.
 * That hand-off passes the count that GetNumber stored in j, so GetNumber must run first.
 */
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class BatDelete : RandomSubSkill
	{
		private int j;
		public bool powerfulHit;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == PieceManager.PieceState.koumori;
		}

		public override void Act(int i)
		{
			if (powerfulHit)
			{
				SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.powerfulhit);
			}
			else
			{
				SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
			}
		}

		/// <summary>
		/// Requests two pieces whatever n is; n is only remembered so FinishSkill can forward it.
		/// </summary>
		public override int GetNumber(int n)
		{
			j = n;
			return 2;
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
			for (int i = 0; i < x; i++)
			{
				PieceManager.PieceMap[xs[i]].SkillDelete();
			}
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("tra_dis", j);
		}
	}
}
