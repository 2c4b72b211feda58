/*
 * A beam gimmick that fires strikeBlockLine along grid lines from its cell. A neighbouring match
 * fires one line away from the matched cell and records the adjacent cell on that side in nextPos.
 * EndOfTurn then moves the beam there through MoveThunder if that cell is in the area, holds no
 * gimmick and is not behind a wall. Gimmick hits fire one line without moving, and SkillAction
 * fires all four lines and drops pieces. BeginOfTurn clears attack, so the beam moves only in a
 * turn that had a match.
 */
using System.Collections;
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class MovingBeam : Gimmick
    {
        private Vector3 nextPos;
        private bool attack;
        private bool soundAct;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator((int) PlugType.throne);
        }

        public override void GimmickDamage(Piece gim = null)
        {
            int ran = 0;
            if (gim)
            {
                // Codes 0 to 3 mean up, down, left, right for BeamParticle(int); the beam fires
                // away from the attacker, along x when it shares this piece's y, else along y.
                if (LastPos.y == gim.Position.y)
                {
                    if (LastPos.x > gim.Position.x)
                    {
                        ran = 3;
                    }
                    else if (LastPos.x < gim.Position.x)
                    {
                        ran = 2;
                    }
                }
                else if (LastPos.y > gim.Position.y)
                {
                    ran = 0;
                }
                else if (LastPos.y < gim.Position.y)
                {
                    ran = 1;
                }
            }
            else
            {
                // With no attacker the direction is random: Random.Range(0, 4) returns 0 to 3.
                ran = Random.Range(0, 4);
            }

            BeamParticle(ran);
        }

        public override void SkillAction()
        {
            PlaySound();
            Animator.SetTrigger("BeamDropActivate"); // ぶっつけて左→右回転
            // Each line starts one cell away from the beam and runs outward, so the beam's own
            // cell is not struck.
            PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y + 1, 0, 1, Container);
            PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y - 1, 0, -1, Container);
            PieceManager.strikeBlockLine((int)LastPos.x + 1, (int)LastPos.y, 1, 0, Container);
            PieceManager.strikeBlockLine((int)LastPos.x - 1, (int)LastPos.y, -1, 0, Container);
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5f);
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5f);
            PieceManager.action.InstantiateParticle(Position, Pa[2], -5f);
            PieceManager.action.InstantiateParticle(Position, Pa[3], -5f);
            // Refills the board after all four lines have been struck.
            PieceManager.action.DropPiece(0.38f);
        }

        public override void BeginOfTurn()
        {
            attack = false;
        }

        public override void EndOfTurn()
        {
            if (attack)
            {
                Container.runCortian(MoveThunder);
            }
        }

        private IEnumerator MoveThunder()
        {
            // These checks run at move time, against the board as it stands at the end of the
            // turn.
            if (PieceManager.checkArea(nextPos) &&
                !PieceManager.isGimmick(nextPos) &&
                !PieceManager.action.WallCheck(LastPos, nextPos))
            {
                PieceManager.gimSwapTime = 0.1f;
                // gimSwapTime is set to 0.1 and waited out before the 0.5 s swap; EndSwapAnimation
                // is given the same duration.
                yield return new WaitForSeconds(PieceManager.gimSwapTime);
                PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.5f);
                EndSwapAnimation(0.5f);
            }
        }

        public override void Damage(int matchX, int matchY)
        {
            Debug.LogError("Moving Beam Damage");
            CannonActive(matchX, matchY);
        }

        private void CannonActive(int matchX, int matchY)
        {
            attack = true;
            SoundOn();
            int i, j, dirX, dirY, x, y;
            i = (int) LastPos.x;
            j = (int) LastPos.y;
            // The direction is the negated offset to the match, e.g. a beam at (3,4) matched at
            // (3,5) gives dirX 0 and dirY -1, so the line starts at (3,3) and runs toward lower y,
            // and nextPos becomes (3,3).
            dirX = (matchX - (int) LastPos.x)*-1;
            dirY = (matchY - (int) LastPos.y)*-1;
            Animator.SetTrigger("BeamDropActivate"); // ぶっつけて左→右回転
            PieceManager.strikeBlockLine((int) LastPos.x + dirX, ((int) LastPos.y + dirY), dirX, dirY, Container);
            x = i + dirX;
            y = j + dirY;
            // A later match in the same turn overwrites nextPos, so the move follows the last
            // match.
            nextPos = new Vector3(x, y);
            BeamParticle(nextPos);
        }

        private void BeamParticle(Vector3 beamPos)
        {
            // The particle choice matches BeamParticle(int): +x uses Pa[2], -x Pa[1], +y Pa[3], -y
            // Pa[0], with x checked first.
            if (beamPos.x > LastPos.x)
            {
                PieceManager.action.InstantiateParticle(LastPos, Pa[2], -5f);
            }
            else if (beamPos.x < LastPos.x)
            {
                PieceManager.action.InstantiateParticle(LastPos, Pa[1], -5f);
            }
            else if (beamPos.y > LastPos.y)
            {
                PieceManager.action.InstantiateParticle(LastPos, Pa[3], -5f);
            }
            else if (beamPos.y < LastPos.y)
            {
                PieceManager.action.InstantiateParticle(LastPos, Pa[0], -5f);
            }
        }

        private void BeamParticle(int num)
        {
            Animator.SetTrigger("BeamDropActivate"); // ぶっつけて左→右回転
            switch (num)
            {
                case 0:
                    PieceManager.strikeBlockLine((int)LastPos.x, ((int)LastPos.y + 1), 0, 1, Container);
                    PieceManager.action.InstantiateParticle(LastPos, Pa[3], -5f);
                    break;
                case 1:
                    PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y - 1, 0, -1, Container);
                    PieceManager.action.InstantiateParticle(LastPos, Pa[0], -5f);
                    break;
                case 2:
                    PieceManager.strikeBlockLine((int)LastPos.x - 1, (int)LastPos.y, -1, 0, Container);
                    PieceManager.action.InstantiateParticle(LastPos, Pa[1], -5f);
                    break;
                case 3:
                    PieceManager.strikeBlockLine((int)LastPos.x + 1, (int)LastPos.y, 1, 0, Container);
                    PieceManager.action.InstantiateParticle(LastPos, Pa[2], -5f);
                    break;
            }

        }

        private void SoundOn()
        {
            // Several matches within 0.15 s share one sound, because soundAct stays set until
            // WaitForSound clears it.
            if (soundAct)
            {
                return;
            }
            soundAct = true;
            Container.runCortian(WaitForSound);
            PlaySound();
        }

        private IEnumerator WaitForSound()
        {
            yield return new WaitForSeconds(0.15f);
            soundAct = false;
        }
    }
}
