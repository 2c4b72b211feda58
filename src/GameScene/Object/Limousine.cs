/*
 * A four-cell vehicle gimmick. CreateParts spawns three extra parts to the left of the head, the
 * Container, and gives each its sprite. A power hit starts a slide: the whole body moves one
 * column right, or else one column left, destroying any non-gimmick piece in the way. The
 * direction is stored in sozai[0]. Each animation event 99 clears whatever now overlaps the body
 * and repeats the step in the same direction. When blocked, it stops the particle, drops pieces
 * and returns to Ready.
 */
using GameScene.Manager;
using UnityEngine;
using System.Collections.Generic;
using static GameScene.Manager.PieceManager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class Limousine : Gimmick
    {
        /// <summary>
        /// Index 0 is the head; indices 1 to 3 sit one, two and three columns to its left on the
        /// same row.
        /// </summary>
        Piece[] limousine = new Piece[4];

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            CreateParts();
        }

        /// <summary>
        /// A hit during a slide only plays the sound, so a second power cannot start a parallel
        /// move.
        /// </summary>
        public override void PowerDamage(PieceState powerState)
        {
            PlaySound(0, 0);
            if (Situation == PieceSituation.Moving)
                return;
            CannonActive();
        }

        public override void GimmickDamage(Piece gim = null)
        {
        }

        public override void SkillAction()
        {
        }

        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn()
        {
        }

        public override void Damage(int matchX, int matchY)
        {
            PlaySound(1, 1);
        }

        /// <summary>
        /// Right is tried first. If neither side is open, the gimmick goes straight back to Ready.
        /// </summary>
        void CannonActive()
        {
            Situation = PieceSituation.Moving;

            if (MoveRight())
                return;
            if (MoveLeft())
                return;

            Situation = PieceSituation.Ready;
        }

        /// <summary>
        /// sozai[0] records the direction even if the move fails. An empty cell right of the head,
        /// or one holding a non-gimmick piece, allows the move. Each part's x rises by one, and it
        /// is removed from its list and written into PieceMap at its new slot before its 0.2 s
        /// tween. With the head at x 5, the parts end at 6, 5, 4 and 3. A blocker gets Pa[1] and
        /// scales out.
        /// </summary>
        bool MoveRight()
        {
            sozai[0] = 1;
            if ((int)LastPos.x + 1 < Witdh)
            {
                int ck = (((int)LastPos.x + 1) * Witdh) + (int)LastPos.y;

                Piece pi = PieceMap[ck];
                if (!pi || (pi && pi.pieceClass != PieceClass.Gimmick))
                {
                    for (int i = 0; i < limousine.Length; i++)
                    {
                        limousine[i].LastPos = new Vector3(limousine[i].LastPos.x + 1, limousine[i].LastPos.y);
                        limousine[i].RemoveFromList();
                        PieceMap[(int)limousine[i].LastPos.x * Witdh + (int)limousine[i].LastPos.y] = limousine[i];
                        limousine[i].MoveTo(limousine[i].LastPos, 0.2f);
                    }
                    if (pi)
                    {
                        PieceManager.action.InstantiateParticle(pi.Position, Pa[1], -5, null);
                        pi.ScaleAndDestroy(false, false, 0.3f);
                    }
                    if (particle)
                    {
                        particle.Play();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of MoveRight. It uses the tail, limousine[3], to find the cell on the left. The
        /// row comes from the head's LastPos, which works because all parts share a row.
        /// </summary>
        bool MoveLeft()
        {
            sozai[0] = 2;
            int lc = (int)limousine[3].LastPos.x;
            if (lc - 1 >= 0)
            {
                int ck = ((lc - 1) * Witdh) + (int)LastPos.y;

                Piece pi = PieceMap[ck];
                if (!pi || (pi && pi.pieceClass != PieceClass.Gimmick))
                {
                    for (int i = 0; i < limousine.Length; i++)
                    {
                        limousine[i].LastPos = new Vector3(limousine[i].LastPos.x - 1, limousine[i].LastPos.y);
                        limousine[i].RemoveFromList();
                        PieceMap[(int)limousine[i].LastPos.x * Witdh + (int)limousine[i].LastPos.y] = limousine[i];
                        limousine[i].MoveTo(limousine[i].LastPos, 0.2f);
                    }
                    if (pi)
                    {
                        PieceManager.action.InstantiateParticle(pi.Position, Pa[1], -5, null);
                        pi.ScaleAndDestroy(false, false, 0.3f);
                    }
                    if (particle)
                    {
                        particle.Play();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each part's cell, an occupant whose State differs from the gimmick's is cleared. A
        /// non-dropping gimmick is deleted only once GetRandomPiece returns a piece, which is reset
        /// via SetData with 0 as its third argument, and the slot is handed back to the part. Other
        /// occupants are deleted directly. It then tries another step in the recorded direction and
        /// returns if the step succeeds, so the slide continues until a step fails.
        /// </summary>
        public override void AnimCallFunc(int param)
        {

            if (param == 99)
            {
                int ck;
                Piece pi;
                List<Piece> pL;
                for (int i = 0; i < limousine.Length; i++)
                {
                    ck = ((int)limousine[i].LastPos.x) * Witdh + (int)limousine[i].LastPos.y;
                    pi = PieceMap[ck];
                    if (pi && pi.State != State)
                    {
                        if (pi.pieceClass == PieceClass.Gimmick && !pi.drop)
                        {
                            pL = PieceManager.GetRandomPiece(PieceState.normal, 1, false, 6);
                            for (int j = 0; j < pL.Count; j++)
                            {
                                if (pL[j])
                                {
                                    pL[j].SetData(pL[j].id, pL[j].hp, 0, pL[j].State, pL[j].theOne.sozai, pL[j].acquisition);
                                    pi.Delete(false, true);
                                    PieceMap[ck] = limousine[i];
                                }
                            }
                        }
                        else
                            pi.Delete(false, true);
                    }
                }

                if (sozai[0] == 1)
                {
                    if (MoveRight())
                        return;
                }
                else if (sozai[0] == 2)
                {
                    if (MoveLeft())
                        return;
                }

                if (particle)
                {
                    particle.Stop();
                }
                PieceManager.action.DropPiece(0.38f);
                if (Situation == PieceManager.PieceSituation.Moving)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }

        /// <summary>
        /// Parts are spawned only when the head's x is at least 3, which keeps x-1 to x-3 on the
        /// board. Tg[0] selects the summoned type.
        /// </summary>
        private void CreateParts()
        {
            limousine[0] = Container;
            int ck = 0;
            if ((int)LastPos.x >= 3)
            {
                for (int i = 1; i < 4; i++)
                {
                    ck = ((int)LastPos.x - i) * Witdh + (int)LastPos.y;
                    limousine[i] = RegenGim((SummonType)Tg[0], ck);
                }
            }
            SetSprite();
        }

        /// <summary>
        /// Part i gets mySprites[i] and receives GimmickDamage from the Container. The Pa[0]
        /// particle is parented to the Animator transform, offset to (0.45, -0.25) and kept
        /// stopped, and its PieceEvocation gets noActive. MoveRight and MoveLeft play it, and
        /// AnimCallFunc stops it when the slide ends.
        /// </summary>
        private void SetSprite()
        {
            Render.sprite = mySprites[0];
            for (int i = 0; i < limousine.Length; i++)
            {
                limousine[i].render.sprite = mySprites[i];
                limousine[i].GimmickDamage(Container);
            }
            GameObject par = PieceManager.action.InstantiateParticle(Position, Pa[0], -1, Animator.transform);
            if (par)
            {
                if (par.GetComponent<PieceEvocation>())
                    par.GetComponent<PieceEvocation>().noActive = true;
                particle = new ParticleSystem();
                particle = par.GetComponent<ParticleSystem>();
                particle.Stop();
                par.transform.localPosition = new Vector3(0.45f, -0.25f, 0);
            }
        }
    }
}
