/*
 * Deletes each player-chosen piece in one go. A cell can be chosen when it holds a piece whose
 * state is normal, either arrow, bomb, rainbow or eviPiece, and MaxGettable counts such cells
 * across the whole board. AfterChoose keeps the chosen indices and plays a single simultaneous hit
 * particle over them. AfterAnimation then lowers the mask, destroys every chosen piece, lets the
 * board fall and ends the skill.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationDelete : SubSkillNeedInput
	{
		public override bool Chosen(int num, int i, int[] chosen)
		{
			if (PieceManager.PieceMap[num] == null)
			{
				return false;
			}
			PieceManager.PieceState state = PieceManager.PieceMap[num].State;
			return state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece;
		}

		public override int MaxGettable()
		{
			int num = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (PieceManager.PieceMap[i] != null)
				{
					PieceManager.PieceState state = PieceManager.PieceMap[i].State;
					if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
					{
						num++;
					}
				}
			}
			return num;
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			this.xs = chosen;
			this.n = num;
			SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(this.xs, num, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			// All chosen pieces are removed before DropPiece is called once for the whole board.
			for (int i = 0; i < this.n; i++)
			{
				base.DestroyPiece(this.xs[i]);
			}
			PieceManager.action.DropPiece(0.38f);
			this.FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

		private int[] xs;

		private int n;
	}
}
