/*
 * Multiplies the effect value of sub skill slot 0 by 1 + EffectValue / 100, floored, and shows an
 * UP particle.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
    public class LeaderSkillUp : LeaderSkill
    {
        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            StageManager.SubSkill[0].efValue =
                Mathf.FloorToInt(StageManager.SubSkill[0].efValue * (1f + EffectValue / 100f));
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.UP, -5f);
        }
    }
}
