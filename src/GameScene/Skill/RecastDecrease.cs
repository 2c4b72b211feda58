/*
 * Shortens the recast of all sub skills by EffectValue and shows a GET particle on each of the
 * four team positions.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastDecrease : LeaderSkill
    {
        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            // The overload without a slot index, paired with particles on all four positions.
            SkillRecastShoten(EffectValue);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[1], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[2], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[3], PARTICLE.GET, -5f);
        }
    }
}
