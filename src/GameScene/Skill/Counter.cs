/*
 * Destroys a scaled number of randomly picked ordinary or special pieces, then drops the board.
 * GetNumber sizes the hit from the stage's move or time budget, less three times the moves made,
 * as a percentage n of that remainder. Each picked piece rises as its particle ends before being
 * destroyed.
 */
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class Counter : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowHorizontal || PieceManager.PieceMap[i].State == PieceManager.PieceState.arrowVertical || PieceManager.PieceMap[i].State == PieceManager.PieceState.bomb || PieceManager.PieceMap[i].State == PieceManager.PieceState.rainbow || PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece || PieceManager.PieceMap[i].State == PieceManager.PieceState.dyna);
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override int GetNumber(int n)
		{
			int num;
			if (StageManager.CurStageType == StageManager.StageType.move)
			{
				num = StageManager.MoveCount;
			}
			else
			{
				num = StageManager.TimeCount;
			}
			// Integer percentage: n = 50, budget 30, 4 moves gives 50 * (30 - 12) / 100 = 9. With
			// 10 or more moves the result is 0 or negative, and the clamp below raises it to 1.
			num = n * (num - 3 * GameManager.action.MoveCount) / 100;
			if (num < 1)
			{
				num = 1;
			}
			return num;
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++)
			{
				DestroyPiece(xs[i]);
			}
			PieceManager.action.DropPiece(0.38f);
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
