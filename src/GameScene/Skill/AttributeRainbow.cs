/*
 * Rainbow map change whose chance grows with the attribute count. On success it runs the MapChange
 * coroutine to turn one normal piece into a rainbow piece.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeRainbow : MapChange
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {
            // The chance is EffectValue times the count. With EffectValue 20 and 3 members, 60 >
            // roll fires on rolls 0–59. Any product of 100 or more always fires.
            if (EffectValue * NumOfAttribute(Attribute) > Random.Range(0, 100))
            {
                StartCoroutine(StartAction(1));
            }
            else
            {
                BeginEffect = false;
            }
        }

        /// <summary>
        /// Only occupied cells whose piece is in the normal state are candidates.
        /// </summary>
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
