/*
 * Spawns particle Pa[0] under the Animator at setup; all other behaviour comes from UsualPiece.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class RainbowPieceState : UsualPiece
    {
        public RainbowPieceState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            PieceManager.action.InstantiateParticle(pos, Pa[0], -3f, Animator.transform);
        }
    }
}
