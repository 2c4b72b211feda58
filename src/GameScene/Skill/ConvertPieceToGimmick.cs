/*
 * Converts randomly picked normal pieces into the gimmick whose data id is set in the inspector. A
 * piece is rebuilt with ChooseClass when its "gimmickmake" particle ends. FinishSkill clears the
 * particles, resumes play and clears isSkillLaunch.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class ConvertPieceToGimmick : RandomSubSkill
	{
		public int id;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			// Splits xs[i] by Grid.height into quotient and remainder and rebuilds the index with
			// Grid.width as the row stride. The bool check skips a missing piece.
			Piece piece = PieceManager.PieceMap[xs[i] / Grid.height * Grid.width + xs[i] % Grid.height];
			if ((bool)piece)
			{
				piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(id), false, false);
			}
		}

		public override void AfterAnimation()
		{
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
