/*
 * Turns EffectValue normal pieces into arrow pieces through MapChange, each one horizontal or
 * vertical with even odds.
 */
using System;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameScene.Skill
{
    public class PowerPieceUpStartForArrow : MapChange
    {
        /// <summary>
        /// No chance roll. It always runs, and EffectValue is the number of pieces to change.
        /// </summary>
        protected override void BeginAction()
        {
            //リーダースキルが発動
            StartCoroutine(StartAction(EffectValue));
        }

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }


        public override void Change(int i)
        {
            // The integer Range(0, 2) returns 0 or 1, giving a 50/50 split.
            if (Random.Range(0, 2) == 0)
            {
                ChangeState(i, PieceManager.PieceState.arrowHorizontal);
            }
            else
            {
                ChangeState(i, PieceManager.PieceState.arrowVertical);
            }
        }
    }
}
