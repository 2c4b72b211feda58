/*
 * Lifts randomly chosen normal pieces with a jump animation and turns all of them into initiating
 * bombs once the animation ends. It then passes control to the hanetsuki sub-skill instead of
 * returning to play directly.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateBombAndHanetsuki : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State
				== PieceManager.PieceState.normal;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);
			SkillAnimationmanager.GetComponent<AnimationManager>().PieceJump(xs, x, this);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++)
			{
				ChangeState(xs[i], PieceManager.PieceState.bomb);
				PieceManager.PieceMap[xs[i]].powerType = PieceManager.PowerType.initiatingBomb;
			}
			AudioManager.PlaySoundEffect(AudioManager.GameSe.bombGet);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			// Does not restore the play state here; control moves on to the hanetsuki sub-skill
			// with 99 as its amount.
			CallAnotherSubSkill("hanetsuki", 99);
		}
	}
}
