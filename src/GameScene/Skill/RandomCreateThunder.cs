/*
 * Places gimmicks on chosen cells. Gimmick-making particles play, and each step re-classes one
 * piece with ChooseClass and lifts that cell's moving gimmick. The gimmicks are then lowered, and
 * the game returns to Playing with the skill-launch flag cleared.
 */
using GameScene.Manager;
using GameScene.Object;


namespace GameScene.Skill
{
	using UnityEngine;

	public class RandomCreateThunder : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			if (PieceManager.PieceMap[i] == null) return false;
			if (!(PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece)) return false;
			// Only normal or eviPiece pieces whose index mod Grid.height is 6 or more qualify.
			return i % Grid.height >= 6;
		}

		public override void Act(int i)
		{
		    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
            Piece upPiece = PieceManager.PieceMap[xs[i] / Grid.height * Grid.width + xs[i] % Grid.height];
            // Skipped when no piece sits at the computed index.
            if (upPiece) upPiece.ChooseClass(upPiece.Position, PieceDataManager.GetPieceData(107), false, false);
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
