/*
 * Shortens the recast of sub skill slot 0 by EffectValue, with a GET particle there.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastDown : LeaderSkill
    {
        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            SubSkillRecastShoten(EffectValue, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
        }
    }
}
