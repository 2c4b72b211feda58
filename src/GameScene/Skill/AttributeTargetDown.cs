/*
 * Lowers the stage's clear target by a rate equal to EffectValue times the attribute count, in
 * percent. In PIECE clear mode it cuts each target's disappearVal. In SCORE mode it cuts the stage
 * target score. BeginEffect stays on only if some reduction is at least 1.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeTargetDown : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            // EffectValue 10 with 3 members gives rate 0.3.
            float rate = EffectValue * NumOfAttribute(Attribute) / 100f;
            BeginEffect = false;
            int num;
            if (GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
                {
                    // disappearVal 15 at rate 0.3 floors to 4, so four single-unit subtractions
                    // follow. disappearVal 3 floors to 0, and that target is skipped.
                    num = Mathf.FloorToInt(GameManager.action.TargetScores[i].disappearVal * rate);
                    Debug.Log(num);
                    if (num <= 0)
                    {
                        continue;
                    }

                    // Subtracts one unit at a time, num times, rather than in a single call.
                    for (int j = num; j > 0; j--)
                    {
                        BeginEffect = true;
                        GameManager.action.TargetScores[i].SubstructVal(1);
                    }
                }
            }

            if (GameManager.action._clearType == GameManager.ClearType.SCORE)
            {
                // TargetScore 10000 at rate 0.3 gives 3000 to subtract. A result of 0 leaves the
                // effect off.
                num = Mathf.FloorToInt(StageManager.TargetScore * rate);
                if (num > 0)
                {
                    GameManager.action.SubstructTargetScore(num);
                    BeginEffect = true;
                }
            }
        }

    }
}
