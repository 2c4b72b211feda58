/*
 * Chance-based skill that turns one normal piece into a rainbow piece through MapChange.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class PowerPieceUpStartForRainbow : MapChange
    {
        protected override void BeginAction()
        {
            // 100 always fires, and otherwise the roll must be below EffectValue. Here EffectValue
            // is the chance, and the count is fixed at 1.
            if (EffectValue == 100 || EffectValue > Random.Range(0, 100))
            {
                StartCoroutine(StartAction(1));
            }
            else
            {
                BeginEffect = false;
            }
        }

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i]
                   && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }


        public override void Change(int i)
        {
            ChangeState(i, PieceManager.PieceState.rainbow);
        }
    }
}
