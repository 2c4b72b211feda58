/*
 * Move-stage counterpart of AttributeTimeUp. It keeps the amount as a float, and AfterEffect
 * raises it to at least 1 before assigning it to MoveCount.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill

{
    public class AttributeTurnUp : LeaderSkill
    {
        public StageManager.Aff Attribute;
        private float UpValue;

        protected override void BeginAction()
        {
            // Not floored here, so EffectValue 30 with 1 member gives 0.3. That is nonzero and
            // passes the check.
            UpValue = EffectValue / 100f * NumOfAttribute(Attribute);
            if (StageManager.CurStageType != StageManager.StageType.move || UpValue == 0f)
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
            // 0.3 becomes 1 here, so a fired skill grants at least 1.
            if (UpValue < 1f)
            {
                UpValue = 1f;
            }

            // The cast truncates, so 2.7 becomes 2.
            GameManager.action.MoveCount = (int)UpValue;
            PieceManager.action.InstantiateParticle(MoveCountPos, PARTICLE.HEAL, -5f);
        }
    }
}
