/*
 * Invokes the configured sub skill with SubSkillPower, after an EffectValue percent chance roll.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RandomInvokeSubSkill : InvokeSubSkill
    {
        [SerializeField] private int SubSkillPower;

        public override int SubEffectValue()
        {
            return SubSkillPower;
        }

        protected override void BeginAction()
        {
            // 100 skips the roll. Otherwise a roll of EffectValue or higher cancels, so 60 fires
            // on rolls 0–59.
            if (EffectValue != 100)
            {
                if (EffectValue <= Random.Range(0, 100))
                {
                    BeginEffect = false;
                    return;
                }
            }

            base.BeginAction();
        }
    }
}
