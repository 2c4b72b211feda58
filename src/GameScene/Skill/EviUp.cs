/*
 * Sets the evi rate to 1 + EffectValue / 100 and shows an UP particle at the evi display.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class EviUp : LeaderSkill
    {
        protected override void BeginAction()
        {
            GameManager.action.eviRate = 1f + EffectValue / 100f;
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(EviPos, PARTICLE.UP, -5f);
        }
    }
}
