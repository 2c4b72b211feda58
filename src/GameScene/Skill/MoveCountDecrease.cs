/*
 * Lowers the remaining move count by EffectValue through the inherited MoveCountDecrease, passing
 * true.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 残り手数を減らすスキル - MoveCountDecrease
    /// </summary>
    public class MoveCountDecrease : SubSkill
    {
        protected override void BeginAction()
        {
            this.MoveCountDecrease(EffectValue, true);
        }
    }
}
