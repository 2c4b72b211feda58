/*
 * Chance-based boost of all sub skills by 99, with a GET particle on each of the four team
 * positions.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class CanSkillAll : LeaderSkill
    {
        protected override void BeginAction()
        {
            //EffectValue が 100 のときは常に発動
            //EffectValue が 99 のときは 99%の確率で発動、残りは発動しない

            if (EffectValue != 100)
            {
                // Reached only when EffectValue is not 100. A roll at or above EffectValue
                // cancels. EffectValue 99 fails only on a roll of 99.
                if (Random.Range(0, 100) >= EffectValue)
                {
                    BeginEffect = false;
                    return;
                }
            }
        }

        protected override void AfterEffect()
        {
            // Takes no slot index, unlike SubSkillBoost, and the four particles that follow cover
            // every team position.
            SkillBoost(99);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[1], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[2], PARTICLE.GET, -5f);
            PieceManager.action.InstantiateParticle(teamPos[3], PARTICLE.GET, -5f);
        }
    }
}
