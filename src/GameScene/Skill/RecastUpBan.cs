/*
 * Chance-based skill that applies a fixed −50 recast change to slot 0, with a BAD particle.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastUpBan : LeaderSkill
    {
        protected override void BeginAction()
        {
            // EffectValue is the chance, and 100 skips the roll.
            if (EffectValue != 100)
            {
                if (EffectValue <= Random.Range(0, 100))
                {
                    BeginEffect = false;
                    return;
                }
            }
        }

        protected override void AfterEffect()
        {
            SubSkillRecastShoten(-50, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.BAD, -5f);
        }
    }
}
