/*
 * Leader skill that passes only if CheckAttributePerfect(Attribute) holds and a percentage roll
 * succeeds. When it does, AfterEffect calls SubSkillBoost(99, 0) on team slot 0 and shows a GET
 * particle there.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeCanSkill : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            // Random.Range(0, 100) returns 0–99, so EffectValue 30 keeps the effect on 30 of 100
            // rolls. A failed attribute check clears BeginEffect whatever the roll.
            if (!CheckAttributePerfect(Attribute)
                || EffectValue <= Random.Range(0, 100))
            {
                BeginEffect = false;
            }
        }

        protected override void AfterEffect()
        {
            SubSkillBoost(99, 0);
            PieceManager.action.InstantiateParticle(teamPos[0], PARTICLE.GET, -5f);
        }
    }
}
