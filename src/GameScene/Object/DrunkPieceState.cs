/*
 * Piece that counts turns in sozai[0], adding one at each turn start. At turn end, once the count
 * reaches the container's acquisition value, it falls asleep: it marks itself dead, spawns a
 * particle, plays a sound and changes state to the one stored as its first target entry. Setup
 * spawns a looping particle and a one-shot second particle.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class DrunkPieceState : UsualPiece
    {
        public DrunkPieceState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            var par = PieceManager.action.InstantiateParticle(pos, Pa[0],-1,Animator.transform);
            if (par)
            {
                par.GetComponent<ParticleSystem>().loop = true;
                par.GetComponent<ParticleSystem>().Play();
            }
            PieceManager.action.InstantiateParticle(Position,Pa[1]);
        }

        /// <summary>
        /// ターン開始処理
        /// </summary>
        public override void BeginOfTurn()
        {
            sozai[0]++;
        }
        /// <summary>
        /// ターン終了処理
        /// </summary>
        public override void EndOfTurn()
        {
            // dead stops GoToSleep from running again on later turns after the threshold is
            // passed. For example, with acquisition 3, the third turn start brings the count to 3
            // and that turn's end triggers sleep.
            if (!dead && (sozai[0] >= Container.acquisition)) 
                GoToSleep();
        }

        private void GoToSleep()
        {
            dead = true;
            PieceManager.action.InstantiateParticle(Position, Pa[2]);
            PlaySound(0, 0);
            // The first Tg entry is cast to a PieceState and passed with 1 to ChangeState.
            Container.ChangeState((PieceManager.PieceState) Tg[0], 1);
        }
    }
}
