/*
 * A gimmick that flickers, drifts sideways across the board, and strikes the cells below it when
 * hit. InitProcessInside attaches a particle under the animator and starts ThunderBiriBiri, a loop
 * that may flash the second sprite every 0.4 seconds until the renderer is gone. Each EndOfTurn
 * runs MoveThunder, which tries one step left or right. Any hit runs damageProcess, which plays
 * the particle and calls strikeBlockLine from the cell below. SoundOn and WaitForSound share the
 * soundAct flag to throttle the hit sound.
 */
using GameScene.Manager;
using GameScene.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class Thunder : Gimmick
    {
        Vector3 nextPos = new Vector3(0, 0);
        /// <summary>
        /// True for 0.15 seconds after a hit sound, so hits landing in that window stay silent.
        /// </summary>
        bool soundAct = false;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            GameObject k = PieceManager.action.InstantiateParticle(Position, Pa[0], -1, Animator.transform);
            if (k)
            {
                PieceEvocation pE = k.GetComponent<PieceEvocation>();
                if (pE)
                {
                    pE.noActive = true;
                    k.transform.localPosition = new Vector3(0, -4.8f, -20);
                }
                Debug.LogError("thunder par");
                particle = new ParticleSystem();
                // Kept so damageProcess can play it on each hit. It is left unassigned if the
                // spawn returned nothing.
                particle = k.GetComponent<ParticleSystem>();
            }

            Container.runCortian(ThunderBiriBiri);
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageProcess();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            damageProcess();
        }


        IEnumerator ThunderBiriBiri()
        {
            int r = 0;
            float biriTime = 0;
            // biriTime is 0 here, so the first wait is the full 0.4 seconds.
            yield return new WaitForSeconds(0.4f - biriTime);
            while (true)
            {
                if (!Render)
                    yield break;

                biriTime = 0;
                // Draws 0 to 3 out of 0 to 9, so 40% of ticks flash. When the flash shows, the
                // tick waits 0.1 seconds on the alternate sprite and 0.3 after, keeping each tick
                // at 0.4 seconds.
                r = Random.Range(0, 10);
                if (r < 4)
                {
                    biriTime = 0.1f;
                    // The flash sound plays only once the puzzle score is positive.
                    if (GameManager.action.PuzzleScore > 0)
                    {
                        PlaySound(1, 1);
                    }
                    if (Render != null && mySprites.Length > 1)
                    {
                        Render.sprite = mySprites[1];
                        yield return new WaitForSeconds(biriTime);
                        Render.sprite = mySprites[0];
                    }
                }
                yield return new WaitForSeconds(0.4f - biriTime);
            }
        }

        public override void BeginOfTurn() { }
        public override void EndOfTurn()
        {
            Container.runCortian(MoveThunder);
        }



        IEnumerator MoveThunder()
        {
            Situation = PieceManager.PieceSituation.Moving;

            // Draws 0 to 4 (half the values) to try left and 5 to 9 to try right.
            int r = Random.Range(0, 10);
            // The fixed gimmick on the current cell. Its wall Type decides whether a side of this
            // cell blocks the step.
            FixGimmick fix = GimmickManager.fixGimmicks[((int)LastPos.x) * Grid.Width + ((int)LastPos.y)];
            if (r <= 4)
            {
                nextPos = LastPos + Vector3.left;
                if (PieceManager.checkArea(nextPos))
                {
                    FixGimmick fixL = GimmickManager.fixGimmicks[((int)LastPos.x - 1) * Grid.Width + ((int)LastPos.y)];
                    if (!PieceManager.isGimmick(nextPos, false))
                    {
                        // A left step needs no Type 3 wall on the current cell and no Type 1 wall
                        // on the left cell. The right branch checks the same pair mirrored.
                        if (!(fix.state == GimmickManager.FixGimmickState.wall && fix.Type == 3))
                        {
                            if (!(fixL.state == GimmickManager.FixGimmickState.wall && fixL.Type == 1))
                            {
                                PieceManager.gimSwapTime = 0.1f;
                                // Waits the swap delay before reading PieceMap. It swaps only into
                                // an empty cell or one whose piece is dropping; otherwise the
                                // thunder stays put this turn.
                                yield return new WaitForSeconds(PieceManager.gimSwapTime);
                                Piece gim = PieceManager.PieceMap[((int)nextPos.x) * Grid.Width + ((int)nextPos.y)];
                                if (!gim || (gim && gim.drop))
                                {
                                    PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                nextPos = LastPos + Vector3.right;
                if (PieceManager.checkArea(nextPos))
                {
                    FixGimmick fixR = GimmickManager.fixGimmicks[((int)LastPos.x + 1) * Grid.Width + ((int)LastPos.y)];
                    if (!PieceManager.isGimmick(nextPos, false))
                    {
                        if (!(fix.state == GimmickManager.FixGimmickState.wall && fix.Type == 1))
                        {
                            if (!(fixR.state == GimmickManager.FixGimmickState.wall && fixR.Type == 3))
                            {
                                PieceManager.gimSwapTime = 0.1f;
                                yield return new WaitForSeconds(PieceManager.gimSwapTime);
                                Piece gim = PieceManager.PieceMap[((int)nextPos.x) * Grid.Width + ((int)nextPos.y)];
                                if (!gim || (gim && gim.drop))
                                {
                                    PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                                }
                            }
                        }
                    }
                }
            }
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }
        public override void Damage(int matchX, int matchY)
        {
            damageProcess();
        }

        void damageProcess()
        {
            // SoundOn plays at most once per 0.15 seconds, so several hits in one clear make a
            // single sound.
            SoundOn();
            if (particle)
            {
                particle.Play();
            }
            Vector3 pos = LastPos;
            // The strike starts from the cell whose y is one less than the thunder's own cell.
            PieceManager.strikeBlockLine(((int)pos.x), ((int)pos.y) - 1, 0, -1, Container);
        }

        void SoundOn()
        {
            if (soundAct)
                return;
            soundAct = true;
            Container.runCortian(WaitForSound);
            PlaySound(0, 0);
        }
        IEnumerator WaitForSound()
        {
            yield return new WaitForSeconds(0.15f);
            soundAct = false;
        }
    }
}
