/*
 * A spreading gimmick with Hp. At the end of a turn, at most one Milk converts or creates a piece
 * with its own Id at the spot CheckGimmicks picks, because the static dicision_random flag is
 * shared by all of them. A hit takes one Hp and stops all spreading for that turn. Unless the
 * skill-wait count in sozai[4] is running, a hit also starts milkUp, which calls OilGenerate after
 * 1.5s. At 0 Hp the milk is destroyed. If a bowl-state piece is on the board, it instead eases
 * onto the bowl and damages it when animation event 99 arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene.Object
{
    public class Milk : Gimmick
    {

        /// <summary>
        /// The cell picked by CheckGimmicks for this turn's spread; -1 in x or y means no cell.
        /// </summary>
        private Vector3 posi_new;
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Container.runCortian (init_coroutine);
            this.Animator.runtimeAnimatorController = GameScene.Manager.PieceManager.action.GetAnimator (11);
            this.Animator.SetTrigger ("FeedIn");
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, this.Pa[0], -5f, null);
        }


        public override void SkillDelete()
        {
            // When a bowl piece exists, CheckTree starts the move to it and destruction waits for
            // event 99.
            if (CheckTree())
            {
                return;
            }
            this.Container.ScaleAndDestroy ();
        }
        public override void SkillWait(int round)
        {
            this.sozai [4] = round;
            // The grey tint marks the wait; BeginOfTurn counts sozai[4] down and resets the colour
            // when it reaches 0.
            this.Render.color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
            GameScene.Manager.AudioManager.PlaySoundEffect (GameScene.Manager.AudioManager.GameSe.water_lock, 1.0f);
            Debug.Log ("milk Wait" + this.sozai [4]);
        }

        public override void Damage(int matchX, int matchY)
        {
            DamageProcess ();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess ();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess ();
        }

        /// <summary>
        /// Shared by every Milk: the first one to spread sets it so the others skip spreading for
        /// the rest of the turn, and BeginOfTurn clears it.
        /// </summary>
        static bool dicision_random = false;
        public override void BeginOfTurn()
        {
            if (this.sozai [4] > 0) {
                this.sozai [4]--;
                if (this.sozai [4] < 0) {
                    this.sozai [4] = 0;
                }
                if (this.sozai [4] != 0) {
                    return;
                }
                this.Render.color = new Color (255f, 255f, 255f, 255f);
            }
            dicision_random = false;
        }

        public override void EndOfTurn()
        {

            if (this.dead) {
                return;
            }
            // A waiting milk does not spread.
            if (this.sozai [4] > 0) {
                return;
            }

            if (dicision_random == false) {

                this.posi_new = GameScene.Manager.PieceManager.CheckGimmicks (this.State);

                if (posi_new.x != -1 && posi_new.y != -1) {
                    Piece next = GameScene.Manager.PieceManager.PieceMap [(int)posi_new.x * Witdh + (int)posi_new.y];
                    if (next) {
                        // An occupied cell is converted in place to this milk's data; an empty
                        // cell gets a new piece with this Id.
                        next.ChooseClass (next.Position, GameScene.Manager.PieceDataManager.GetPieceData (this.Id), false, false);
                    } else {
                        GameScene.Manager.PieceManager.action.PieceInstantiate ((int)posi_new.x, (int)posi_new.y,null,this.Id);
                    }
                    dicision_random = true;
                }
            }
        }

        private void DamageProcess()
        {
            Debug.Log ("milkDamage");
            this.Hp -= 1;
            // A hit stops spreading for this turn for every Milk, not only this one.
            dicision_random = true;
            if (this.Hp <= 0) {
                if (this.dead) {
                    return;
                }
                dead = true;
                this.Animator.SetTrigger ("FeedOut");
                Delete ();

            } else {
                GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position,this.Pa[1], -5f, null);
                // With 1 Hp left, the sprite switches to mySprites[0] after 0.3s.
                if (Hp == 1) {
                    Container.runCortian (ChangeSprite);
                }
                if (this.sozai [4] > 0) {
                    return;
                }
                Debug.Log ("milk dame"+ this.sozai[4]);
                this.Container.runCortian (milkUp);
                PlaySound (0, 2);

            }
        }


        private IEnumerator ChangeSprite()
        {
            yield return new WaitForSeconds (0.3f);
            this.Render.sprite = mySprites [0];
        }

        private IEnumerator milkUp()
        {
            // Moving covers the 1.5s before OilGenerate; Ready is restored only if Situation was
            // not changed meanwhile.
            this.Situation = PieceManager.PieceSituation.Moving;
            yield return new WaitForSeconds (1.5f);
            GameScene.Manager.PieceManager.action.OilGenerate (this.LastPos,Id);

            if (this.Situation == PieceManager.PieceSituation.Moving) {
                this.Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private IEnumerator init_coroutine()
        {
            yield return new WaitForSeconds (0.15f);

            yield return new WaitForSeconds (0.3f);
            if (this.Situation == PieceManager.PieceSituation.Moving) {
                this.Situation = PieceManager.PieceSituation.Ready;
            }
            // The sound is skipped while PuzzleScore is 0.
            if (GameScene.Manager.GameManager.action.PuzzleScore == 0) {
                yield break;
            }
            PlaySound (0, 0);
        }

        private void Delete()
        {
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position,this.Pa[0], -5f, null);
            PlaySound (0, 3);
            if (CheckTree ()) {
                return;
            }
            this.Container.ScaleAndDestroy ();
        }

        private Piece tree;

        private bool CheckTree()
        {
            // Scans map cells 0 to 80 and takes the first bowl-state piece. The milk is then
            // removed from the list and eased onto that piece, and a true result tells the caller
            // not to destroy it yet.
            for (int i = 0; i < 81; ++i) {
                Piece obj = GameScene.Manager.PieceManager.PieceMap [i];
                if (obj && obj.state == PieceManager.PieceState.bowl) {
                    PlaySound (1, 4);
                    tree = obj;
                    Container.RemoveFromList ();
                    Util.MoveToEase (Container, obj.Position, 1, -2);
                    return true;
                }
            }
            return false;
        }

        public override void AnimCallFunc(int i)
        {
            if (i == 99) {
                // Event 99 ends the move to the bowl. tree stays null if CheckTree found none, and
                // the container is destroyed either way.
                if (tree) {
                    tree.GimmickDamage (this.Container);
                }
                Container.ScaleAndDestroy ();
            }

        }

    }

}
