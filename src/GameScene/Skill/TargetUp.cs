/*
 * In PreAction, scales the stage target by 1 + EffectValue/100, so 20 gives a factor of 1.2.
 * BeginAction does nothing.
 */
using GameScene.Manager;

namespace GameScene.Skill
{
	public class TargetUp : LeaderSkill
	{
		protected override void BeginAction()
		{
		}

		protected override void PreAction()
		{
			StageManager.TargetCount(1f + (float)EffectValue / 100f);
		}
	}
}
