/*
 * Attaches a looping particle to the piece's Animator and, when the piece is acted on, wakes it
 * only once. PieceAction sets dead so later calls do nothing, plays the first sound, clears the
 * loop, shows the second sprite and spawns a one-off particle. After 0.4 seconds the coroutine
 * changes the container to the normal state.
 */
using System.Collections;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class SleepPieceState : UsualPiece
    {
        public SleepPieceState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5f, Animator.transform);
            if ((bool)particle)
            {
                particle.loop = true;
                particle.Play();
            }
        }

        public override void PieceAction()
        {
            if (dead)
            {
                return;
            }

            dead = true;

            Container.runCortian(new Piece.FuncTest(Change));
            PlaySound(0, 0);
            if ((bool)particle)
            {
                particle.Clear();
            }
            Render.sprite = mySprites[1];
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5f, null);
        }

        private IEnumerator Change()
        {
            yield return new WaitForSeconds(0.40f);
            PieceManager.action.ChangeStateAndCheck(Container, PieceManager.PieceState.normal);
        }
    }
}
