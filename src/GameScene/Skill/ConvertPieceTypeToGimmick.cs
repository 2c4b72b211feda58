/*
 * Works like ConvertPieceToGimmick, but only normal pieces of the set colour type qualify. Each
 * one is rebuilt into gimmick data id when its particle ends, and FinishSkill resumes play and
 * clears isSkillLaunch.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill

{

	public class ConvertPieceTypeToGimmick : RandomSubSkill
	{

		public int id;

		public PieceManager.PieceType color;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal && PieceManager.PieceMap[i].Type == color;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			// Re-derives the index from xs[i] through Grid.height and Grid.width, and skips a
			// missing piece.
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
