/*
 * Chooses pieces in the From state, plays hit particles and lifts each above the mask, then
 * converts each one through GimmickToPiece and randomly damages some before returning the game to
 * Playing.
 */
using GameScene.Manager;
using UnityEngine;


namespace GameScene.Skill
{
	public class RandomConvertPieceToHeartBomb : RandomSubSkill
	{
		public PieceManager.PieceState From;

		public override bool Chosen(int i)
		{
			if (PieceManager.PieceMap[i] == null)
				return false;

			return PieceManager.PieceMap[i].State == From;
		}

		public override void Act(int i)
		{
		  SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

			for (int i = 0; i < x; i++)
			{
				GimmickToPiece(xs[i], 67);
				// Range(0, 20) < 7 is true for 7 of the 20 values, so about 35% of converted
				// pieces get SkillDamage.
				if (Random.Range(0, 20) < 7)
					PieceManager.PieceMap[xs[i]].SkillDamage();
			}

			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
