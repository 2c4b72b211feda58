/*
 * Calls SubSkillRecastShoten with EffectValue and no slot, showing a particle only at position 0.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastDownOther : LeaderSkill
    {
        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            SubSkillRecastShoten(EffectValue);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
        }
    }
}
