/*
 * Lowers the stage goal by EffectValue percent: on piece-clear stages it lowers each target's
 * count, and on score stages it lowers the target score.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
	public class TargetDown : LeaderSkill
	{
		protected override void BeginAction()
		{
			// EffectValue 20 gives a factor of 0.2.
			float num = (float)EffectValue / 100f;
			BeginEffect = false;
            int num2;
			if (GameManager.action._clearType == GameManager.ClearType.PIECE)
			{
				for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
				{
                    // Rounds down. A target of 12 at 20% gives 2, applied as two single
                    // decrements, while a target of 4 gives 0 and stays unchanged.
                    num2 = Mathf.FloorToInt((float)GameManager.action.TargetScores[i].disappearVal * num);
                    Debug.Log(num2);
                    if (num2 > 0)
					{
						for (int num3 = num2; num3 > 0; num3--)
						{
							BeginEffect = true;
							GameManager.action.TargetScores[i].SubstructVal(1);
						}
					}
				}
			}
			if (GameManager.action._clearType == GameManager.ClearType.SCORE)
			{
				// With TargetScore 5000 at 20%, 1000 is subtracted in one call.
				num2 = Mathf.FloorToInt((float)StageManager.TargetScore * num);
				if (num2 > 0)
				{
					GameManager.action.SubstructTargetScore(num2);
					BeginEffect = true;
				}
			}
		}

		/// <summary>
		/// Empty override, so the base PreAction does not run for this skill.
		/// </summary>
		protected override void PreAction()
		{
		}
	}
}
