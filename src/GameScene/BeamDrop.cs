/*
 * Fires straight lines of strikes out of its cell with strikeBlockLine and shows a matching beam
 * particle. A match fires away from the matched cell and stores the beam's first cell in beamPos.
 * A later gimmick hit picks one of four directions from beamPos relative to the hitting piece, or
 * a random one when no piece is given. SkillAction fires all four directions and then drops
 * pieces. SoundOn limits the activation sound to one play per 0.15 seconds.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class BeamDrop : Gimmick
        {
            /// <summary>
            /// Grid cell where the last match-triggered beam started; it stays (0, 0, 0) until the
            /// first match.
            /// </summary>
            Vector3 beamPos;
            bool soundAct;
            //フォルト生成時に親：動作を変更
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
               Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(3);
            }
            public override void GimmickDamage(Piece gim = null)
            {
                // Defaults to 0; when no piece is passed, Random.Range(0, 4) on ints yields 0 to
                // 3.
                int type = 0;
                if (gim)
                {
                    // With equal y, type 3 fires toward +x when beamPos.x is larger and type 2
                    // toward -x when smaller; otherwise y picks 0 (+y) or 1 (-y). Equal positions
                    // leave type 0.
                    if (beamPos.y == gim.Position.y)
                    {
                        if (beamPos.x > gim.Position.x) type = 3;//右
                        else if (beamPos.x < gim.Position.x) type = 2;//左
                    }
                    else
                    {
                        if (beamPos.y > gim.Position.y) type = 0;//上
                        else if (beamPos.y < gim.Position.y) type = 1;//下

                    }

                }
                else type = Random.Range(0, 4);
                BeamParticle(type);
            }

            public override void SkillAction()
            {
                PlaySound(0,0);
                Animator.SetTrigger("BeamDropActivate");
                PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y + 1, 0, 1,Container);
                PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y - 1, 0, -1,Container);
                PieceManager.strikeBlockLine((int)LastPos.x + 1, (int)LastPos.y, 1, 0,Container);
                PieceManager.strikeBlockLine((int)LastPos.x - 1, (int)LastPos.y, -1, 0,Container);
                PieceManager.action.InstantiateParticle(Position, Pa[0], -5);
                PieceManager.action.InstantiateParticle(Position, Pa[1], -5);
                PieceManager.action.InstantiateParticle(Position, Pa[2], -5);
                PieceManager.action.InstantiateParticle(Position, Pa[3], -5);
                // Runs after all four lines so that one drop fills every struck cell.
                PieceManager.action.DropPiece(0.38f);
            }

            public override void Damage(int matchX, int matchY)
            {
                CannonActive(matchX, matchY);
            }
            void CannonActive(int matchX, int matchY)
            {
                SoundOn();
                int keyX = (int)LastPos.x;
                int keyY = (int)LastPos.y;
                // Negating the offset to the match points the beam away from it: with LastPos (4,
                // 4) and a match at (3, 4), move is (1, 0), and strikes start at (5, 4), stepping
                // +x.
                int moveX = (matchX - (int)LastPos.x) * -1;
                int moveY = (matchY - (int)LastPos.y) * -1;
                Animator.SetTrigger("BeamDropActivate");
                PieceManager.strikeBlockLine(keyX + moveX, keyY + moveY, moveX, moveY,Container);
                int beam_X = keyX + moveX;
                int beam_Y = keyY + moveY;
                beamPos = new Vector3(beam_X, beam_Y);
                BeamParticle(beamPos);
            }
            void BeamParticle(Vector3 beamPos)
            {
                // x is tested before y, so the first differing axis picks the particle: +x uses
                // Pa[2], -x Pa[1], +y Pa[3], -y Pa[0], the same pairing as BeamParticle(int).
                if (beamPos.x > Position.x)
                {
                    PieceManager.action.InstantiateParticle(Position, Pa[2], -5);//右
                }
                else if (beamPos.x < Position.x)
                {
                    PieceManager.action.InstantiateParticle(Position, Pa[1], -5);//左
                }
                else if (beamPos.y > Position.y)
                {
                    PieceManager.action.InstantiateParticle(Position, Pa[3], -5);//上
                }
                else if (beamPos.y < Position.y)
                {
                    PieceManager.action.InstantiateParticle(Position, Pa[0], -5);//下
                }
            }
            void BeamParticle(int num)
            {
                Animator.SetTrigger("BeamDropActivate");
                // Each case starts one cell from LastPos and steps outward; a value outside 0 to 3
                // only sets the trigger.
                switch (num)
                {
                    case 0:
                        PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y + 1, 0, 1,Container);
                        PieceManager.action.InstantiateParticle(Position, Pa[3], -5);
                        break;
                    case 1:
                        PieceManager.strikeBlockLine((int)LastPos.x, (int)LastPos.y - 1, 0, -1,Container);
                        PieceManager.action.InstantiateParticle(Position, Pa[0], -5);
                        break;
                    case 2:
                        PieceManager.strikeBlockLine((int)LastPos.x - 1, (int)LastPos.y, -1, 0,Container);
                        PieceManager.action.InstantiateParticle(Position, Pa[1], -5);
                        break;
                    case 3:
                        PieceManager.strikeBlockLine((int)LastPos.x + 1, (int)LastPos.y, 1, 0,Container);
                        PieceManager.action.InstantiateParticle(Position, Pa[2], -5);
                        break;
                }
            }

            void SoundOn()
            {
                // Matches arriving within 0.15 seconds of the first share one sound; WaitForSound
                // clears soundAct.
                if (soundAct) return;
                soundAct = true;
                Container.runCortian(WaitForSound);
                PlaySound(0,0);
            }

            IEnumerator WaitForSound()
            {
                yield return new WaitForSeconds(0.15f);
                soundAct = false;
            }

        }

    }
}
