/*
 * Only on stage type 0 or evi, loads particle 43. AfterEffect then writes EffectValue to MoveCount
 * and plays particle 43 at MoveCountPos.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	public class TimeUp : LeaderSkill
	{
		protected override void BeginAction()
		{
			if (StageManager.CurStageType != 0 && StageManager.CurStageType != StageManager.StageType.evi)
			{
				BeginEffect = false;
			}
			else
			{
				PieceManager.action.LoadParticle(43);
			}
		}

		protected override void AfterEffect()
		{
			GameManager.action.MoveCount = EffectValue;
			PieceManager.action.InstantiateParticle(MoveCountPos, 43, -5f, null);
		}
	}
}
