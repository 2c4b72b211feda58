/*
 * Chooses pieces in the configured state, plays a hit or powerful-hit particle on them and lifts
 * each above the screen mask, then lowers them, calls SkillDelete on every chosen piece and ends
 * by calling the "kujo_kaifuku" sub-skill with koukachi.
 */
using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public class PieceDeleteAndGimmicDamage : RandomSubSkill
	{
		public PieceManager.PieceState State;
	    public bool powerfulHit;

		public override bool Chosen(int i)
		{
			if (PieceManager.PieceMap[i] == null)
				return false;

			return PieceManager.PieceMap[i].State == State;
		}

		public override void Act(int i)
		{
            // powerfulHit only switches the particle kind; the chosen cells and the later steps
            // stay the same.
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
            }
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs, x);


			for (int i = 0; i < x; i++)
			{
				PieceManager.PieceMap[xs[i]].SkillDelete();
			}

			FinishSkill();
		}

		/// <summary>
		/// Calls the next sub-skill before clearing particles, and never sets the game state
		/// itself.
		/// </summary>
		public override void FinishSkill()
		{
			CallAnotherSubSkill("kujo_kaifuku", koukachi);
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
		}
	}
}
