/*
 * A gimmick that grows a line of extra pieces, measu, out of its cell when hit and detonates the
 * line on a power hit. Damage starts Skill0, which grows along the y index, or Skill1, which grows
 * along the x index; Acquisition chooses between them, and a gimmick in the next cell blocks
 * growth. Each growth adds a data 314 piece, writes it into PieceMap and increments sozai[0].
 * PowerDamage runs PowDamage, which pulls the line back, strikes a square through BigBomb whose
 * size grows with sozai[0], and destroys the pieces. The attack flag keeps one coroutine running
 * at a time, and pow queues a detonation that arrives during growth; SaveDataFukki rebuilds the
 * line from a saved sozai[0].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections;

namespace GameScene.Object
{
    public class Measure : Gimmick
    {
        /// <summary>
        /// Segments in creation order: index 0 is the oldest and sits furthest out, and the last
        /// one sits next to the gimmick.
        /// </summary>
        private List<Piece> measu = new List<Piece>();
        /// <summary>
        /// Set by PowerDamage while a growth coroutine runs, so that coroutine chains into
        /// PowDamage; cleared at BeginOfTurn and at the end of PowDamage.
        /// </summary>
        private bool pow;
        /// <summary>
        /// True while Skill0, Skill1 or PowDamage runs; Damage ignores hits while it is set.
        /// </summary>
        private bool attack;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            if (this.Acquisition != 1) {
                this.Animator.transform.Rotate (new Vector3 (0.0f, 0.0f, 90.0f));
            }
        }

        public override void SaveDataFukki()
        {
            // sozai[0] is the saved segment count; there is nothing to rebuild when it is 0 or
            // less.
            if (this.sozai [0] <= 0) {
                return;
            }
            this.Container.runCortian (WaitEndFukki);
        }

        private IEnumerator WaitEndFukki()
        {
            // Polls once per frame, so the rebuild starts only once setNotOver is false.
            while (TorretroSaveDataSchema.instance.setNotOver) {
                yield return null;
            }
            if (this.Acquisition <= 0) {
                this.Skill0fukki (this.sozai [0]);
            } else {
                this.Skill1fukki (this.sozai [0]);
            }
        }

        public override void SkillDamage()
        {
            this.Damage ();
        }

        /// <summary>
        /// num is ignored: a multi-point skill hit grows the line by a single step, like any other
        /// hit.
        /// </summary>
        public override void SkillDamage(int num)
        {
            this.Damage ();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            // The particle always plays; during growth the detonation is only queued through pow,
            // and Skill0 or Skill1 start PowDamage after their 0.3s wait.
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 209, -5f, null);
            if (this.attack)
                this.pow = true;
            else
                this.Container.runCortian (PowDamage);
        }

        /// <summary>
        /// Gimmick hits have no effect on this gimmick.
        /// </summary>
        public override void GimmickDamage(Piece gim = null)
        {
        }

        public override void Damage(int x, int y)
        {
            this.Damage ();
        }

        public override void BeginOfTurn()
        {
            // Drops a detonation still queued from an earlier turn.
            pow = false;
        }

        public override void EndOfTurn()
        {
        }

        private void Damage()
        {
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 208, -5f, null);
            // attack blocks a second growth until the running coroutine clears it; the particle
            // above still plays for an ignored hit.
            if (this.attack)
                return;
            this.attack = true;
            this.PlaySound (0, 0);
            this.PlaySound (1, 1);
            // Acquisition <= 0 grows along the y index and anything else along the x index. When
            // CheckPos finds a gimmick in the next cell, attack is released and nothing grows.
            if (this.Acquisition <= 0) {
                if (!this.CheckPos ()) {
                    this.Container.runCortian (Skill0);
                    return;
                } else {
                    this.attack = false;
                    return;
                }
            } else {
                if (!this.CheckPos (true)) {
                    this.Container.runCortian (Skill1);
                    return;
                } else {
                    this.attack = false;
                    return;
                }
            }
        }

        private IEnumerator PowDamage()
        {
            this.PlaySound (1, 1);
            this.attack = true;
            int i;
            int x = 0;
            // Walks from the newest segment outward while x counts 0, 1, 2. The nearest segment
            // takes 0.2s to return to the origin and each further one 0.1s longer, so three
            // segments take 0.2, 0.3 and 0.4s.
            for (i = this.measu.Count - 1; i >= 0; --i, ++x) {
                GameScene.Utility.Util.MoveTo(measu[i], new Vector3 (0.0f, 0.0f), 0.1f + (float)(x + 1) * 0.1f, 0.1f);
            }
            // The wait matches the slowest move, 0.1 + Count * 0.1, which is 0.4s for three
            // segments.
            yield return new WaitForSeconds (0.1f + (float)(measu.Count) * 0.1f);
            // BigBomb reads sozai[0] for its size, so it has to run before sozai[0] is reset
            // below.
            this.BigBomb ();
            this.Render.sprite = this.mySprites [0];
            for (i = 0; i < this.measu.Count; ++i) {
                // CheckTarget is reported once for each segment, just before that segment is
                // destroyed.
                this.Container.CheckTarget (false, this.Id, true, true);
                measu [i].DestroyGameObject ();
            }
            this.measu.Clear ();
            this.sozai [0] = 0;
            yield return new WaitForSeconds (0.2f);
            this.pow = false;
            this.attack = false;
        }

        private IEnumerator Skill0()
        {
            this.Render.sprite = this.mySprites [1];
            // The count rises before the new segment is added, so sozai[0] ends equal to the measu
            // count.
            ++this.sozai [0];
            Piece meas = GameScene.Manager.PieceManager.CreateGimmickAtOutOfRange (314, this.Animator.transform, 0);
            // The first segment gets sprite 2 and every later one gets sprite 3.
            if (this.measu.Count == 0) {
                meas.render.sprite = this.mySprites [2];
            } else {
                meas.render.sprite = this.mySprites [3];
            }
            this.measu.Add (meas);
            // Segment i belongs at y + Count - i. With three segments, i = 2 (newest) goes to y +
            // 1 and i = 0 (oldest) to y + 3, so each growth pushes the older segments one cell
            // outward.
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                // A segment past the board edge still moves visually but is not written into
                // PieceMap.
                if ((int)this.LastPos.y + this.measu.Count - i < this.Witdh) {
                    // Only the oldest segment moves into a cell no segment held before, so only
                    // that cell's previous occupant is deleted.
                    if (i == 0) {
                        Piece del = GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i];
                        PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i] = this.measu [i];
                        if (del) {
                            del.Delete ();
                        }
                    }
                    GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i] = this.measu [i];
                }
                // Moves the segment to offset Count - i, the same distance used for its map cell.
                GameScene.Utility.Util.MoveTo(measu[i], new Vector3 ((float)(this.measu.Count - i), 0.0f), 0.3f, 0.1f);
            }
            yield return new WaitForSeconds (0.3f);
            // When a power hit was queued in pow, attack stays set so that PowDamage runs without
            // another growth starting first.
            if (this.pow) {
                this.Container.runCortian (PowDamage);
                yield break;
            } else {
                this.attack = false;
                yield break;
            }
        }

        /// <summary>
        /// Same steps as Skill0, except that segment i goes to x + Count - i at the gimmick's own
        /// y.
        /// </summary>
        private IEnumerator Skill1()
        {
            this.Render.sprite = this.mySprites [1];
            ++this.sozai [0];
            Piece meas = GameScene.Manager.PieceManager.CreateGimmickAtOutOfRange (314, this.Animator.transform, 0);
            if (this.measu.Count == 0) {
                meas.render.sprite = this.mySprites [2];
            } else {
                meas.render.sprite = this.mySprites [3];
            }
            this.measu.Add (meas);
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                if ((int)this.LastPos.x + this.measu.Count - i < this.Witdh) {
                    if (i == 0) {
                        Piece del = GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y];
                        PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y] = this.measu [i];
                        if (del) {
                            del.Delete ();
                        }
                    }
                    GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y] = this.measu [i];
                }
                GameScene.Utility.Util.MoveTo(measu[i], new Vector3 ((float)(this.measu.Count - i), 0.0f), 0.3f, 0.1f);
            }
            yield return new WaitForSeconds (0.3f);
            if (this.pow) {
                this.Container.runCortian (PowDamage);
                yield break;
            } else {
                this.attack = false;
                yield break;
            }
        }

        private bool CheckPos(bool rotate = false)
        {
            // Looks at the cell one past the tip, which is y + Count + 1 in both branches (y + 1
            // with no segments). A cell outside Witdh never blocks, and only a Gimmick-class piece
            // does.
            if (!rotate) {
                if (this.measu.Count > 0) {
                    if ((int)this.LastPos.y + this.measu.Count + 1 < this.Witdh) {
                        Piece obj = GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count + 1];
                        if (obj && obj.pieceClass == PieceManager.PieceClass.Gimmick) {
                            return true;
                        }
                    }
                } else if ((int)this.LastPos.y + 1 < this.Witdh) {
                    Piece obj = GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + 1];
                    if (obj && obj.pieceClass == PieceManager.PieceClass.Gimmick) {
                        return true;
                    }
                }
            } else {
                // The same test along the x index, also bounded by Witdh.
                if (this.measu.Count > 0) {
                    if ((int)this.LastPos.x + this.measu.Count + 1 < this.Witdh) {
                        Piece obj = GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count + 1) * this.Witdh + (int)this.LastPos.y];
                        if (obj && obj.pieceClass == PieceManager.PieceClass.Gimmick) {
                            return true;
                        }
                    }
                } else if ((int)this.LastPos.x + 1 < this.Witdh) {
                    Piece obj = GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + 1) * this.Witdh + (int)this.LastPos.y];
                    if (obj && obj.pieceClass == PieceManager.PieceClass.Gimmick) {
                        return true;
                    }
                }
            }
            return false;
        }

        private void BigBomb()
        {
            this.PlaySound (2, 2);
            int posX = (int)this.LastPos.x;
            int posY = (int)this.LastPos.y;
            // Integer division sets the size. sozai[0] of 0 to 4 gives 0 and strikes no cell. 5 to
            // 9 strikes a 3x3 square and 10 to 14 a 5x5 square, always minus the gimmick's own
            // cell. Particle 210 plays for size 1 and 211 for larger sizes.
            int num = this.sozai [0] / 5;
            if (num > 0) {
                if (num <= 1) {
                    GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 210, -5f, null);
                } else {
                    GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 211, -5f, null);
                }
            }
            // Coordinates near an edge can fall outside the board; they are passed to strikeBlock
            // unchanged.
            for (int x = posX - num; x <= posX + num; ++x) {
                for (int y = posY - num; y <= posY + num; ++y) {
                    if (x != posX || y != posY) {
                        GameScene.Manager.PieceManager.strikeBlock (x, y, this.Container);
                    }
                }
            }
        }

        private void Skill0fukki(int num)
        {
            // Rebuilds num segments at once, without Skill0's 0.3s wait, choosing sprites in the
            // same way.
            for (int j = 0; j < num; ++j) {
                this.Render.sprite = this.mySprites [1];
                Piece meas = GameScene.Manager.PieceManager.CreateGimmickAtOutOfRange (314, this.Animator.transform, 0);
                if (this.measu.Count == 0) {
                    meas.render.sprite = this.mySprites [2];
                } else {
                    meas.render.sprite = this.mySprites [3];
                }
                this.measu.Add (meas);
            }
            // The first pass destroys the game object already in each cell a segment will occupy,
            // before any placement.
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                if ((int)this.LastPos.y + this.measu.Count - i < this.Witdh) {
                    Piece del = GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i];
                    del.DestroyGameObject ();
                }
            }
            // The second pass places segments as Skill0 does, but deletes the oldest segment's
            // previous occupant with Delete(true, false).
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                if ((int)this.LastPos.y + this.measu.Count - i < this.Witdh) {
                    if (i == 0) {
                        Piece del = GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i];
                        PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i] = this.measu [i];
                        if (del) {
                            del.Delete (true, false);
                        }
                    }
                    GameScene.Manager.PieceManager.PieceMap [(int)this.LastPos.x * this.Witdh + (int)this.LastPos.y + this.measu.Count - i] = this.measu [i];
                }
                GameScene.Utility.Util.MoveTo(measu[i], new Vector3 ((float)(this.measu.Count - i), 0.0f), 0.3f, 0.1f);
            }
        }

        private void Skill1fukki(int num)
        {
            // Mirrors Skill0fukki along the x index, matching Skill1.
            for (int j = 0; j < num; ++j) {
                this.Render.sprite = this.mySprites [1];
                Piece meas = GameScene.Manager.PieceManager.CreateGimmickAtOutOfRange (314, this.Animator.transform, 0);
                if (this.measu.Count == 0) {
                    meas.render.sprite = this.mySprites [2];
                } else {
                    meas.render.sprite = this.mySprites [3];
                }
                this.measu.Add (meas);
            }
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                if ((int)this.LastPos.x + this.measu.Count - i < this.Witdh) {
                    Piece del = GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y];
                    del.DestroyGameObject ();
                }
            }
            for (int i = this.measu.Count - 1; i >= 0; --i) {
                if ((int)this.LastPos.x + this.measu.Count - i < this.Witdh) {
                    if (i == 0) {
                        Piece del = GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y];
                        PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y] = this.measu [i];
                        if (del) {
                            del.Delete (true, false);
                        }
                    }
                    GameScene.Manager.PieceManager.PieceMap [((int)this.LastPos.x + this.measu.Count - i) * this.Witdh + (int)this.LastPos.y] = this.measu [i];
                }
                GameScene.Utility.Util.MoveTo(measu[i], new Vector3 ((float)(this.measu.Count - i), 0.0f), 0.3f, 0.1f);
            }
        }
    }
}
