/*
 * Works only on move stages and loads particle 58. AfterEffect writes -(MoveCount - 1) when
 * MoveCount is at most EffectValue and -EffectValue otherwise, so 5 moves with EffectValue 8 give
 * -4.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	public class TurnDown : LeaderSkill
	{
		protected override void BeginAction()
		{
			// Any other stage type clears BeginEffect.
			if (StageManager.CurStageType != StageManager.StageType.move)
			{
				BeginEffect = false;
			}
			else
			{
				PieceManager.action.LoadParticle(58);
			}
		}

		protected override void AfterEffect()
		{
			if (GameManager.action.MoveCount <= EffectValue)
			{
				GameManager.action.MoveCount = -(GameManager.action.MoveCount - 1);
			}
			else
			{
				GameManager.action.MoveCount = -EffectValue;
			}
			PieceManager.action.InstantiateParticle(MoveCountPos, 58, -5f, null);
		}
	}
}
