/*
 * Bomb piece whose only custom behaviour comes at setup. It spawns its first configured particle
 * under the animator's transform and, when that succeeds, sets it looping and starts it.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class BombPieceState : UsualPiece
    {
        public BombPieceState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            var par = PieceManager.action.InstantiateParticle(pos, Pa[0], -1, Animator.transform);
            if (par)
            {
                par.GetComponent<ParticleSystem>().loop = true;
                par.GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
