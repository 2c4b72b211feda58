/*
 * Sets the evi rate to 1 + EffectValue / 100, so 50 gives 1.5.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class EviBonusUp : LeaderSkill
    {
        protected override void BeginAction()
        {
            GameManager.action.eviRate = 1f + EffectValue / 100f;
        }
    }
}
