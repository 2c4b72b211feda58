/*
 * Scales the drop frequency of the serialized piece State down by EffectValue percent, for each of
 * six piece types.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class DropDownStatePiece : LeaderSkill
    {
        public PieceManager.PieceState State;

        protected override void BeginAction()
        {
            var startFrequency = 1f - (EffectValue / 100f);
            var hoge = startFrequency.ToString();
            Debug.Log("Frequency is " + hoge);

            // Casts 0–5 to PieceType, one call per type, each with the same factor.
            for (var i = 0; i < 6; i++)
            {
                StageManager.DropFrequency(startFrequency, State, (PieceManager.PieceType)i);
            }
        }
    }
}
