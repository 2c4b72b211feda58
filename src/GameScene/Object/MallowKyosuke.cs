/*
 * A boss gimmick whose damage entry points all lead to Damage, which updates the boss health child
 * on each hit. At the end of each turn it either counts down a skill-wait stored in sozai[4] or
 * starts MiyaseMove. MiyaseMove steps the boss up to two cells and then may fire the boss
 * animation. The animation's event 8003 comes back through AnimCallFunc and turns random normal
 * pieces into other piece data. Above 16 Hp this happens every turn; at 16 or below the turn flag
 * limits it to every second turn and the converted pieces change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class MallowKyosuke : Gimmick
    {
        private bool skill0;
        private bool attack;
        private bool turn;

        /// <summary>
        /// Marks the container as a boss and gives the health child the starting Hp before any
        /// damage can arrive.
        /// </summary>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            this.bossChild.Init(this, true);
            this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
        }

        public override void SkillWait(int round)
        {
            // sozai[4] holds the rounds left to wait; EndOfTurn counts it down, and Damage skips
            // the idle return and hit sound while it is above zero.
            this.sozai [4] = round;
            Debug.Log ("スキルWait");
            this.bossChild.SkillWait (2);
        }

        public override void SkillDamage()
        {
            this.Damage ();
        }

        public override void SkillDamage(int num)
        {
            // Only num - 1 is taken here because Damage takes the last point, so num = 3 on 20 Hp
            // leaves 17.
            this.Hp = this.Hp - num + 1;
            this.Damage ();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.Damage ();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.Damage ();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.Damage ();
        }

        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn()
        {
            // While waiting the boss neither moves nor acts; the turn the count reaches 0 only
            // calls DamageIdleReturn, and movement resumes at the next turn's end.
            if (this.sozai [4] > 0) {
                this.sozai [4]--;
                if (this.sozai [4] < 0) {
                    this.sozai [4] = 0;
                }
                if (this.sozai [4] != 0) {
                    return;
                }
                this.DamageIdleReturn ();
            } else {
                this.Container.runCortian (MiyaseMove);
            }
        }

        private void Damage()
        {
            // The dead flag makes the final bar update, sound and GimDelete run only on the first
            // hit that reaches 0 or below.
            this.Hp -= 1;
            this.bossChild.Damage (this.Hp, true);
            if (this.Hp <= 0) {
                if (this.dead) {
                    return;
                }
                this.dead = true;
                this.bossChild.SetHp (this.Hp, 5f, 0.1f, false);
                this.PlaySound (1, 4);
                this.GimDelete (this.Id, false, 56);
                return;
            }
            if (this.sozai [4] > 0) {
                return;
            }
            this.DamageIdleReturn ();
            // Integer Random.Range excludes the upper bound, so one of the hit sounds 0, 1 or 2
            // plays.
            int iRand = UnityEngine.Random.Range (0, 3);
            this.PlaySound (0, iRand);
        }

        private IEnumerator MiyaseMove()
        {
            // Moving marks the boss busy during its steps; it goes back to Ready only if nothing
            // else changed Situation in the meantime.
            this.Situation = PieceManager.PieceSituation.Moving;
            int movenNum = 0;
            do {
                // A result of nilVector3 means no neighbouring cell without a gimmick exists,
                // which ends the walk early.
                Vector3 nextPos = GameScene.Manager.PieceManager.getAroundNoGimmickSpaceRandomly (this.LastPos, true);
                if (nextPos != GameScene.Manager.PieceManager.nilVector3) {
                    GameScene.Manager.PieceManager.gimSwapTime = 0.1f;
                    Piece next = GameScene.Manager.PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    // Only an empty cell or a dropping piece is swapped into; otherwise continue
                    // jumps to the while test without counting a move, so another random neighbour
                    // is tried.
                    if (!next || (next && next.drop)) {
                        GameScene.Manager.PieceManager.SwapGimmickPiece (this.Container, this.Position, nextPos, 0.4f, 0.0f, false);
                    } else {
                        continue;
                    }
                    movenNum++;
                    // The wait is slightly longer than the 0.4s swap, so the next step starts
                    // after the swap has finished.
                    yield return new WaitForSeconds (0.42f);
                } else {
                    break;
                }
            } while(movenNum < 2);
            if (this.Situation == PieceManager.PieceSituation.Moving) {
                this.Situation = PieceManager.PieceSituation.Ready;
            }
            // Above 16 Hp the boss acts every turn; at 16 or below, turn flips each time and the
            // animation fires only on every second turn.
            if (this.Hp > 16) {
                this.BossAnimation ();
            } else if (turn) {
                turn = false;
                this.BossAnimation ();
            } else {
                turn = true;
            }
        }

        private void RandomFashonPiece()
        {
            this.PlaySound (1, 5);
            // Asks for 2 random normal pieces; entries can be null, which is why each is checked
            // below.
            var data = GameScene.Manager.PieceManager.GetRandomPiece (PieceManager.PieceState.normal, 2, true, 6);
            for (int i = 0; i < data.Count; ++i) {
                if (data [i]) {
                    int rand = 0;
                    // per runs 0 to 99: under 10 adds 2 (10%), 10 to 29 adds 1 (20%), the rest add
                    // 0, so the data id is 339, 340 or 341.
                    int per = UnityEngine.Random.Range (0, 100);
                    if (per < 10) {
                        rand = 2;
                    } else if (per < 30) {
                        rand = 1;
                    }
                    GameScene.Manager.PieceManager.action.InstantiateParticle (data [i].Position, 253, -5f, null);
                    data [i].ChooseClass (data [i].Position, GameScene.Manager.PieceDataManager.GetPieceData (339 + rand), false, false);
                }
            }
        }

        private void RandomDon()
        {
            this.PlaySound (1, 3);
            // Same roll as RandomFashonPiece, but over 3 pieces and data ids 61 to 63.
            var data = GameScene.Manager.PieceManager.GetRandomPiece (PieceManager.PieceState.normal, 3, true, 6);
            for (int i = 0; i < data.Count; ++i) {
                if (data [i]) {
                    int rand = 0;
                    int per = UnityEngine.Random.Range (0, 100);
                    if (per < 10) {
                        rand = 2;
                    } else if (per < 30) {
                        rand = 1;
                    }
                    GameScene.Manager.PieceManager.action.InstantiateParticle (data [i].Position, 254, -5f, null);
                    data [i].ChooseClass (data [i].Position, GameScene.Manager.PieceDataManager.GetPieceData (61 + rand), false, false);
                }
            }
        }

        private void RandomMush()
        {
            this.PlaySound (1, 3);
            // Converts a single random normal piece to data 350, with no roll.
            var data = GameScene.Manager.PieceManager.GetRandomPiece (PieceManager.PieceState.normal, 1, true, 6);
            for (int i = 0; i < data.Count; ++i) {
                if (data [i]) {
                    GameScene.Manager.PieceManager.action.InstantiateParticle (data [i].Position, 252, -5f, null);
                    data [i].ChooseClass (data [i].Position, GameScene.Manager.PieceDataManager.GetPieceData (350), false, false);
                }
            }
        }

        private void DamageIdleReturn()
        {
            // Passes the current Hp with false, where Damage passes true on a hit.
            this.bossChild.Damage (this.Hp, false);
        }

        private void BossAnimation()
        {
            // Action keeps the boss busy until AnimCallFunc receives event 8003 and sets Ready
            // again.
            this.Situation = PieceManager.PieceSituation.Action;
            this.bossChild.ChildTrigger ();
        }

        public override void AnimCallFunc(int param)
        {
            // The Hp check picks the same phase as MiyaseMove. Above 16 Hp, two pieces are
            // converted. Otherwise a coin flip chooses RandomMush for one piece or RandomDon for
            // three.
            if (param == 8003) {
                GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 74, -40f, null);
                if (this.Hp > 16) {
                    this.RandomFashonPiece ();
                } else {
                    int rand = UnityEngine.Random.Range (0, 2);
                    if (rand == 1) {
                        this.RandomMush ();
                    } else {
                        this.RandomDon ();
                    }
                }
                if (this.Situation == PieceManager.PieceSituation.Action) {
                    this.Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
