/*
 * Calls SkillDamage on randomly chosen pieces in any of the five cube states, limited to those
 * whose hp is exactly 2. Particles run for each cell and lift it above the mask. Once all are
 * done, the mask is lowered, every selected cube is damaged, and the skill ends, restoring play
 * and clearing the launch flag.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{

	public class CubeDamage : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			// Cubes at any other hp are left out of the selection.
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].hp == 2
				&& (PieceManager.PieceMap[i].state == PieceManager.PieceState.cube || PieceManager.PieceMap[i].state
					== PieceManager.PieceState.starCube || PieceManager.PieceMap[i].state == PieceManager.PieceState.donutCube
					|| PieceManager.PieceMap[i].state == PieceManager.PieceState.timeCube || PieceManager.PieceMap[i].state
					== PieceManager.PieceState.eviCube);
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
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
				PieceManager.PieceMap[xs[i]].SkillDamage();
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
