/*
 * On move stages only, loads particle 43. AfterEffect then writes EffectValue to MoveCount and
 * plays the particle at MoveCountPos, while other stage types clear BeginEffect.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	public class TurnUp : LeaderSkill
	{
		protected override void BeginAction()
		{
			if (StageManager.CurStageType != StageManager.StageType.move)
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
