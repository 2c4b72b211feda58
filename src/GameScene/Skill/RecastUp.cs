/*
 * Passes a negated EffectValue for slot 0, with a BAD particle.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastUp : LeaderSkill
    {
        protected override void BeginAction()
        {
        }

        protected override void AfterEffect()
        {
            SubSkillRecastShoten(-EffectValue, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.BAD, -5f);
        }
    }
}
