/*
 * Only on stage type 0 or evi, loads particle 58 in BeginAction. AfterEffect then writes a
 * negative amount to MoveCount and plays that particle at MoveCountPos.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	public class TimeDown : LeaderSkill
	{
		protected override void BeginAction()
		{
			// Any other stage type clears BeginEffect and skips loading the particle.
			if (StageManager.CurStageType != 0 && StageManager.CurStageType != StageManager.StageType.evi)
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
			// With 5 moves and EffectValue 8, this writes -(5 - 1) = -4. With 10 moves, it writes
			// -8.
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
