/*
 * Makes randomly chosen normal pieces into rainbow pieces and fires each one at once, then returns
 * to play. All selected cells are converted first. Only then does a second pass trigger a rainbow
 * power for each cell and destroy the piece.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateRainbowAndLaunch : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State
				== PieceManager.PieceState.normal;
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
				Piece piece = PieceManager.PieceMap[xs[i]];
				piece.ChangeState(PieceManager.PieceState.rainbow, PieceManager.PieceType.none
					, 1);
				piece.powerType = PieceManager.PowerType.rainbow;
			}
			for (int i2 = 0; i2 < x; i2++)
			{
				Piece piece2 = PieceManager.PieceMap[xs[i2]];
				// An int Random.Range excludes the upper bound, so the target type is drawn from 0
				// to PieceLimit minus 1.
				int num = Random.Range(0, StageManager.PieceLimit);
				// Every activation uses this skill's own transform position, not the piece's.
				PieceManager.action.PowerProcess(PieceManager.PowerType.rainbow, base.transform.position,
					(PieceManager.PieceType)num);
				piece2.Destory();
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
