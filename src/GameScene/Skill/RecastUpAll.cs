/*
 * Passes a negated EffectValue to the all-slots recast call, with a BAD particle on each of the
 * four team positions.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastUpAll : LeaderSkill
    {
        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            SkillRecastShoten(-EffectValue);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[1], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[2], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[3], PARTICLE.BAD, -5f);
        }
    }
}
