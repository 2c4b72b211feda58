/*
 * Lowers the effect value of sub skill slot 0 by EffectValue percent, rounding up, and shows a BAD
 * particle.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class SkillDown : LeaderSkill
    {
        protected override void BeginAction()
        {
            
        }

        protected override void AfterEffect()
        {
            // Rounds up. efValue 45 with EffectValue 30 gives ceil(31.5) = 32, and efValue 50
            // gives 35.
            StageManager.SubSkill[0].efValue = 
                (int)System.Math.Ceiling((StageManager.SubSkill[0].efValue * (1f - EffectValue / 100f)));
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.BAD, -5f);
        }
    }
}
