/*
 * Turns randomly chosen pieces into a different piece, skipping any cell in column or row 0 or 8
 * and any cell that already holds a fixed gimmick. Chosen filters the cells, and Act starts the
 * particles for the selected cells xs and their count x. AfterEachAnimation converts one entry of
 * xs and raises it above the screen mask. AfterAnimation lowers all of them and ends through
 * FinishSkill, which restores the Playing state.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateBeamDrop : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			// Splits the flat index into column and row. For example, with a height of 9, i = 20
			// gives x = 2 and y = 2.
			int x = i / Grid.height;
			int y = i - x * Grid.height;
			if (x == 0 || y == 0 || x == 8 || y == 8)
			{
				return false;
			}
			return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State
				== PieceManager.PieceState.normal || PieceManager.PieceMap[i].State
					== PieceManager.PieceState.eviPiece) && GimmickManager.fixGimmicks[i].state == GimmickManager.FixGimmickState.none;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			Piece piece = PieceManager.PieceMap[xs[i] / Grid.height * Grid.width + xs[i] % Grid.height];
			if (piece != null)
			{
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(100), false, false);
			}
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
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
