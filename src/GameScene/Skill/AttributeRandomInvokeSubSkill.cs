/*
 * Invokes a sub skill with the fixed SubSkillPower, gated by a chance that scales with the
 * attribute count.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeRandomInvokeSubSkill : InvokeSubSkill
    {
        [SerializeField] private int SubSkillPower;
        public StageManager.Aff Attribute;


        /// <summary>
        /// Overrides the base, which would pass EffectValue, so the invoked sub skill gets the
        /// serialized power instead.
        /// </summary>
        public override int SubEffectValue()
        {
            return SubSkillPower;
        }

        protected override void BeginAction()
        {
            // EffectValue 25 with 2 members fires on rolls 0–49. On success the base still checks
            // InvocationSubSkill for null.
            if (EffectValue * NumOfAttribute(Attribute) <= Random.Range(0, 100))
            {
                BeginEffect = false;
            }
            else
            {
                base.BeginAction();
            }
        }
    }
}
