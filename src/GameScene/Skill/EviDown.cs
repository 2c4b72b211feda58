/*
 * Chance-based skill that sets the evi rate to 0 and shows a BAD particle at the evi display.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class EviDown : LeaderSkill
    {
        protected override void BeginAction()
        {
            // EffectValue 30 keeps the effect on rolls 0–29.
            if (EffectValue <= Random.Range(0, 100))
            {
                BeginEffect = false;
            }
        }

        protected override void AfterEffect()
        {
            // Zero replaces any earlier rate rather than scaling it.
            GameManager.action.eviRate = 0f;
            PieceManager.action.InstantiateParticle(EviPos, PARTICLE.BAD, -5f);
        }
    }
}
