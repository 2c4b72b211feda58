/*
 * Resident coroutine that, when moves reach zero in the Lose state, rolls once for a free
 * continue. If it succeeds, the skill performs after moves become nonzero again. The two flags
 * make the roll happen once per zero-move episode and re-arm it afterwards.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill

{
    public class Revival : LeaderSkill
    {
        /// <summary>
        /// Remembers a won roll until moves return, so the effect plays after the continue, not at
        /// the moment of loss.
        /// </summary>
        private bool revivalSuccess;
        /// <summary>
        /// True means armed. It is cleared after a roll and set again once MoveCount is nonzero.
        /// </summary>
        private bool revFlag = true;

        protected override IEnumerator ResidentAction()
        {
            while (true)
            {
                // All three must hold. revFlag stops a repeat roll on each frame spent at zero
                // moves.
                if (GameManager.action.MoveCount == 0 && revFlag && GameManager.CheckState(GameState.Lose))
                {
                    // EffectValue 40 grants the continue on rolls 0–39.
                    if (Random.Range(0, 100) < EffectValue)
                    {
                        GameManager.FreeContinue = true;
                        revivalSuccess = true;
                    }

                    revFlag = false;
                }
                else if (GameManager.action.MoveCount != 0 && !revFlag)
                {
                    // Only a won roll performs. A lost one just re-arms.
                    if (revivalSuccess)
                    {
                        performance();
                        revivalSuccess = false;
                    }

                    revFlag = true;
                }

                // Yields one frame and checks again. The loop never ends on its own.
                yield return 0;
            }
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(MoveCountPos, PARTICLE.HEAL, -5f);
        }
    }
}
