/*
 * Converts randomly chosen normal or eviPiece pieces into the piece type held in the type field,
 * one cell for each finished particle, then lowers the raised cells and returns to play. The same
 * class serves any summon type because the conversion reads type instead of a fixed id.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{

	public class CreateMoveGimmick : RandomSubSkill
	{
		/// <summary>
		/// Its numeric value is used directly as the piece data id in AfterEachAnimation; being
		/// public, it is set for each instance.
		/// </summary>
		public PieceManager.SummonType type;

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
			piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)type), false, false);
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
