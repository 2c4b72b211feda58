/*
 * Finds every piece in the target gimmick state during BeginAction and deals Damage to each in
 * AfterEffect. It fires only if at least one exists.
 */
using GameScene.Manager;
using GameScene.Object;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Skill
{
    public class StartDamageGimmick : LeaderSkill
    {
        public PieceManager.PieceState targetGimmick;
        public int Damage;
        /// <summary>
        /// Filled in BeginAction and read in AfterEffect. It is never cleared, so another
        /// BeginAction call would add the same cells again.
        /// </summary>
        private List<int> target = new List<int>();

        protected override void BeginAction()
        {
            // Stays false unless the scan finds a match.
            BeginEffect = false;
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                var piece = PieceManager.PieceMap[i];
                if (piece && piece.state == targetGimmick)
                {
                    //敵が含まれている
                    target.Add(i);
                    BeginEffect = true;
                }
            }
        }

        protected override void AfterEffect()
        {
            // Damages exactly the cells gathered in BeginAction, without re-checking their state.
            for (int i = 0; i < target.Count; i++)
            {
                PieceManager.PieceMap[target[i]].SkillDamage(Damage);
            }
        }
    }
}
