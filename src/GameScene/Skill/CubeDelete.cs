/*
 * Removes randomly chosen cubes in any cube state, regardless of hp, using the stronger hit
 * particle. Each finished particle lifts its cell above the mask. After the last one, the mask is
 * lowered and SkillDelete runs on every selected cube; FinishSkill then clears particles and mask
 * and sets the Playing state.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{

	public class CubeDelete : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			// Unlike the damaging variant there is no hp condition, so a cube qualifies at any
			// strength.
			return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].state ==
				PieceManager.PieceState.cube || PieceManager.PieceMap[i].state == PieceManager
					.PieceState.starCube || PieceManager.PieceMap[i].state == PieceManager.PieceState
					.donutCube || PieceManager.PieceMap[i].state == PieceManager.PieceState.timeCube
				|| PieceManager.PieceMap[i].state == PieceManager.PieceState.timeCube || PieceManager
					.PieceMap[i].state == PieceManager.PieceState.eviCube);
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.powerfulhit);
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
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
