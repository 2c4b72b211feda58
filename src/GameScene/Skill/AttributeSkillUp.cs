/*
 * Multiplies the effect value of each sub skill with the chosen attribute. It fires only if one of
 * the four slots matches.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeSkillUp : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            // Starts as not fired. The loop turns it back on at the first matching slot.
            BeginEffect = false;
            for (int i = 0; i < 4; i++)
            {
                if (StageManager.SubSkill[i].aff == Attribute)
                {
                    BeginEffect = true;
                    break;
                }
            }
        }

        protected override void AfterEffect()
        {
            for (int i = 0; i < 4; i++)
            {
                if (StageManager.SubSkill[i].aff == Attribute)
                {
                    // The multiplier is 1 + EffectValue / 100, floored. efValue 50 with
                    // EffectValue 20 gives floor(60.0) = 60, and efValue 7 gives floor(8.4) = 8.
                    StageManager.SubSkill[i].efValue = Mathf.FloorToInt(
                        StageManager.SubSkill[i].efValue * (1f + EffectValue / 100f));
                    PieceManager.action.InstantiateParticle(teamPos[i], PARTICLE.UP, -5f);
                }
            }
        }
    }
}
