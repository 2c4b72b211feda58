/*
 * Replaces randomly chosen normal or eviPiece pieces with one of three piece types, picked at
 * random for each cell as its particle completes. Act starts the particles for the selected cells.
 * AfterEachAnimation swaps one entry of xs and lifts it above the mask, and AfterAnimation lowers
 * them and returns to play.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateCandy : RandomSubSkill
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
			if (piece != null)
			{
				// Random.Range with int bounds excludes the upper bound, so the data id is 188,
				// 189 or 190.
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(188 + Random.Range(0, 3)), false, false);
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
