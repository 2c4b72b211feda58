/*
 * Converts randomly chosen normal or eviPiece pieces into the piece with data id 156 as each
 * particle finishes, with no check for fixed gimmicks. Each converted cell is lifted above the
 * screen mask. AfterAnimation lowers them and ends the skill, restoring the Playing state and
 * clearing the skill-launch flag.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateMato : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State
				== PieceManager.PieceState.normal || PieceManager.PieceMap[i].State
					== PieceManager.PieceState.eviPiece);
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			Piece piece = PieceManager.PieceMap[xs[i] / Grid.height * Grid.width + xs[i] % Grid.height];
			// An empty lookup skips the conversion but still lifts the cell.
			if (piece != null)
			{
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(156), false, false);
			}
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs, x);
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
