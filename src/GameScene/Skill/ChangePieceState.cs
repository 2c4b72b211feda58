/*
 * Moves randomly picked pieces whose state appears in the From list to state To. Each finished
 * particle raises its piece. AfterAnimation lowers them, changes each one's state and drops the
 * board before play resumes.
 */
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class ChangePieceState : RandomSubSkill
	{
		public List<PieceManager.PieceState> From;

		public PieceManager.PieceState To;

		public override bool Chosen(int i)
		{
			// IndexOf returns -1 when the state is absent, so any state in From qualifies; an
			// empty list matches nothing.
			return PieceManager.PieceMap[i] != null && From.IndexOf(PieceManager.PieceMap[i].State) != -1;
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
				PieceManager.PieceMap[xs[i]].ChangeState(To, 1);
			}
			PieceManager.action.DropPiece(0.38f);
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
