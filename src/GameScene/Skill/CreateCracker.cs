/*
 * Converts randomly chosen normal or eviPiece pieces on cells without a fixed gimmick into the
 * piece whose data id is 99, one cell for each finished particle. Each converted cell is raised
 * above the screen mask as a moving gimmick. AfterAnimation lowers them all, and FinishSkill
 * clears particles and mask, restores the Playing state and clears the skill-launch flag.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateCracker : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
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
			// The lookup can come back empty; in that case only the mask step runs for that cell.
			if (piece != null)
			{
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(99), false, false);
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
