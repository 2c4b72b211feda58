/*
 * Scales the evi rate by the number of team members with the chosen attribute, then shows an UP
 * particle at the evi display.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeEviUp : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            // EffectValue 10 with 3 matching members gives 1 + 30 / 100 = 1.3.
            GameManager.action.eviRate = 1f + EffectValue * NumOfAttribute(Attribute) / 100f;
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(EviPos, PARTICLE.UP, -5f);
        }
    }
}
