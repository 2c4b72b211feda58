/*
 * Adds EffectValue × PowerRate evi through the inherited EviPlus with true; EffectValue 4 and
 * PowerRate 1 add 4.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// エビを増やすスキル - EviGet
    /// </summary>
    public class EviGet : SubSkill
    {
        [SerializeField]
        int PowerRate = 1;

        protected override void BeginAction()
        {
            this.EviPlus(EffectValue * PowerRate, true);
        }
    }
}
