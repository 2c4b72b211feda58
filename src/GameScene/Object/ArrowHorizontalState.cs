/*
 * Arrow piece that, when set up, attaches a looping particle effect under its animator's transform
 * and sets the shared arrowFlag on PieceManager.action. When the piece acts, it stops the stored
 * particle if one is set.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class ArrowHorizontalState : UsualPiece
    {
        public ArrowHorizontalState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // The first configured particle is spawned with -1 as its third argument and parented
            // to the animator, so it moves with the piece.
            var par = PieceManager.action.InstantiateParticle(pos,Pa[0],-1,Animator.transform);
            if (par)
            {
                par.GetComponent<ParticleSystem>().loop = true;
                par.GetComponent<ParticleSystem>().Play();
            }
            PieceManager.action.arrowFlag = true;
        }

        public override void PieceAction()
        {
            if(particle)particle.Stop();
        }
    }
}
