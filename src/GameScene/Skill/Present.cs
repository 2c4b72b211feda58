/*
 * Turns chosen normal pieces into random special pieces. Act lifts all of them above the mask at
 * once and plays hit particles. Each piece then gets an arrow, bomb or rainbow state, and the game
 * returns to Playing.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	using UnityEngine;

	public class Present : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
		}

		public override void Act(int i)
		{
		    SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);
		    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterAnimation()
		{
		    SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++)
			{
				// Values 0-6 give a horizontal arrow and 7-13 a vertical arrow (35% each), 14-17 a
				// bomb (20%) and 18-19 a rainbow (10%); the rainbow call also passes type none.
				int tmpi = Random.Range(0, 20);

				if (tmpi < 7)
				{
					PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceState.arrowHorizontal, 1);
				}
				else if (tmpi < 14)
				{
					PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceState.arrowVertical, 1);
				}
				else if (tmpi < 18)
				{
					PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceState.bomb, 1);
				}
				else
				{
					PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceState.rainbow, PieceManager.PieceType.none, 1);
				}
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
