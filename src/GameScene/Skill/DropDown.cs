/*
 * Scales the drop frequency of one piece type down by EffectValue percent.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class DropDown : LeaderSkill
    {
        public PieceManager.PieceType type;

        protected override void BeginAction()
        {
            // EffectValue 25 gives 0.75. Only the log uses this variable, and the call below
            // recomputes the same value.
            var startFrequency = 1f - (EffectValue / 100f);
            var hoge = startFrequency.ToString();
            Debug.Log("Frequency is " + hoge);
            StageManager.DropFrequency((1f - (EffectValue / 100f)), type);
        }
    }
}
