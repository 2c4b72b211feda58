/*
 * Turns randomly picked frozen pieces into arrow pieces. Each piece rises as its particle ends,
 * and AfterAnimation lowers them all and gives each a horizontal or vertical arrow state.
 * FinishSkill then clears the particles and resumes play.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class ChangeFrozenForArrow : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == PieceManager.PieceState.frozen_piece;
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
				// The int overload of Random.Range excludes its upper bound, so num is 0 or 1: an
				// even chance of horizontal or vertical.
				int num = Random.Range(0, 2);
				int num2 = Random.Range(0, 4);
				PieceManager.PieceState state;
				if (num == 0)
				{
					state = PieceManager.PieceState.arrowHorizontal;
				}
				else
				{
					state = PieceManager.PieceState.arrowVertical;
				}
				Piece piece = PieceManager.PieceMap[xs[i]];
				// Unity's bool conversion skips a piece that is missing or destroyed.
				if ((bool)piece)
				{
					piece.ChangeState(state, 1);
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
