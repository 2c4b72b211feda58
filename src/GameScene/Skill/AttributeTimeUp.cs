/*
 * Sets a move or time value from the attribute count, only on time or evi stages. The HEAL
 * particle is preloaded in BeginAction and shown in AfterEffect.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeTimeUp : LeaderSkill
    {
        public StageManager.Aff Attribute;
        private int UpValue;

        protected override void BeginAction()
        {
            // EffectValue 50 with 3 members gives floor(1.5) = 1. With 1 member it gives
            // floor(0.5) = 0, which cancels the effect.
            UpValue = Mathf.FloorToInt(EffectValue / 100f * NumOfAttribute(Attribute));

            // Any other stage type, or a zero amount, clears BeginEffect and skips the particle
            // preload.
            if ((StageManager.CurStageType != StageManager.StageType.time &&
                 StageManager.CurStageType != StageManager.StageType.evi) || UpValue == 0)
            {
                BeginEffect = false;
            }
            else
            {
                PieceManager.action.LoadParticle(PARTICLE.HEAL);
            }
        }

        protected override void AfterEffect()
        {
            // Assigns UpValue to MoveCount, using the value worked out in BeginAction.
            GameManager.action.MoveCount = UpValue;
            PieceManager.action.InstantiateParticle(MoveCountPos, PARTICLE.HEAL, -5f);
        }
    }
}
