/*
 * Chance-based boost of sub skill slot 0 by 99, with a GET particle on that slot.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
    public class CanSkill : LeaderSkill
    {
        protected override void BeginAction()
        {
            // Rolls 0–99. EffectValue 40 survives rolls 0–39, and 100 or more always survives.
            if (Random.Range(0, 100) >= EffectValue)
            {
                BeginEffect = false;
            }
        }

        protected override void AfterEffect()
        {
            SubSkillBoost(99, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
        }
    }
}
