/*
 * Lowers every sub skill's efValue by EffectValue percent, rounding up, and shows the Bad particle
 * at each team slot; for example, 25 percent turns 10 into 8.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class AllSkillDown : LeaderSkill
    {
        public AllSkillDown()
        {
        }

        protected override void BeginAction()
        {
        }

        protected override void AfterEffect()
        {
            for (int i = 0; i < 4; i++)
            {
                StageManager.SubSkill[i].efValue = (int)System.Math.Ceiling((float)StageManager.SubSkill[i].efValue * (1f - (float)EffectValue / 100f));
                PieceManager.action.InstantiateParticle(teamPos[i], (int)ParticleNumber.Bad, -5f, null);
            }
        }
    }
}
