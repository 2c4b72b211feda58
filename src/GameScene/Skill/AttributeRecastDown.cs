/*
 * Shortens recast, by EffectValue, for every sub skill whose attribute matches. BeginAction fires
 * only when at least one of the four slots matches.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeRecastDown : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            BeginEffect = false;
            // Four team slots, indices 0–3. The loop stops at the first match, since one match is
            // enough to fire.
            for (int i = 0; i < 4; i++)
            {
                if (Attribute == StageManager.SubSkill[i].aff)
                {
                    BeginEffect = true;
                    break;
                }
            }
        }

        protected override void AfterEffect()
        {
            // Unlike BeginAction, this loop does not break, so every matching slot is shortened
            // and gets its own particle.
            for (int i = 0; i < 4; i++)
            {
                if (Attribute == StageManager.SubSkill[i].aff)
                {
                    SubSkillRecastShoten(EffectValue, i);
                    PieceManager.action.InstantiateParticle(teamPos[i], PARTICLE.GET, -5f);
                }
            }
        }
    }
}
