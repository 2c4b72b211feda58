/*
 * Turns up to EffectValue normal pieces into bombs through MapChange. It has no chance roll.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class PowerPieceUpStartForBomb : MapChange
    {
        /// <summary>
        /// EffectValue is the piece count, not a chance.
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
            ChangeState(i, PieceManager.PieceState.bomb);
        }
    }
}
