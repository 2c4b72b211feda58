using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RecastUpAllBan : LeaderSkill
    {
        /// <summary>
        /// EffectValue only sets the chance. The amount applied in AfterEffect is a fixed −50 for
        /// all slots.
        /// </summary>
        protected override void BeginAction()
        {
            Debug.Log("numは" + EffectValue);
            // 100 always applies. Otherwise a roll of EffectValue or higher cancels, so 80 applies
            // on rolls 0–79.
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
            // Fixed at −50 whatever EffectValue is.
            SkillRecastShoten(-50);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[1], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[2], PARTICLE.BAD, -5f);
            PieceManager.action.InstantiateParticle(teamPos[3], PARTICLE.BAD, -5f);
        }
    }
}
