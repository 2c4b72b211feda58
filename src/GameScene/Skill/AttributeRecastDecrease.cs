/*
 * Shortens the recast of team slot 0 by an amount that scales with the attribute count, with a
 * floor of 1.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeRecastDecrease : LeaderSkill
    {
        public StageManager.Aff Attribute;
        private int UpValue;

        protected override void BeginAction()
        {
            // EffectValue 40 with 2 members gives floor(0.8) = 0, which the next check raises to
            // 1. With 5 members it gives floor(2.0) = 2.
            UpValue = Mathf.FloorToInt(EffectValue / 100f * NumOfAttribute(Attribute));
            if (UpValue < 1)
            {
                UpValue = 1;
            }

        }

        protected override void AfterEffect()
        {
            SubSkillRecastShoten(UpValue, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
        }
    }
}
