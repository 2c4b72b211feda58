/*
 * Leader skill that fires a configured sub skill. AfterEffect wires the skill animation manager,
 * switches the game to the Skill state, shows the screen mask, then calls the sub skill's Action
 * with SubEffectValue.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
    public class InvokeSubSkill : LeaderSkill
    {
        public SubSkill InvocationSubSkill;

        /// <summary>
        /// Subclasses override this to pass a value other than EffectValue.
        /// </summary>
        public virtual int SubEffectValue()
        {
            return EffectValue;
        }

        protected override void BeginAction()
        {
            // Without a sub skill, AfterEffect would dereference null, so the effect is cancelled
            // here.
            if (InvocationSubSkill == null)
            {
                BeginEffect = false;
                return;
            }
        }

        protected override void AfterEffect()
        {
            // Assigned first, because the very next lines use it to get the ScreenMaskManager.
            InvocationSubSkill.SkillAnimationmanager = SkillManager.skillMana.SkillAnimationManager;
            GameManager.SetState(GameState.Skill);
            InvocationSubSkill.SkillAnimationmanager.GetComponent<ScreenMaskManager>().appear();
            InvocationSubSkill.Action(SubEffectValue());
        }
    }
}
