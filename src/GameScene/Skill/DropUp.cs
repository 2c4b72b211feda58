/*
 * Raises the drop frequency of the serialized piece type. EffectValue 25 gives a factor of 1.25.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class DropUp : LeaderSkill
    {
        [SerializeField] private PieceManager.PieceType type;

        protected override void BeginAction()
        {
            StageManager.DropFrequency(1f + (EffectValue / 100f), type);
        }
    }
}
