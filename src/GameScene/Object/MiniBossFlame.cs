/*
 * A mini boss with a health child that acts every turn. EndOfTurn always fires the boss animation,
 * and its event 8003 turns one random normal piece into data 161 with particle 80. All damage
 * entry points go to Damage1, which takes one Hp and deletes the boss the first time Hp drops to 0
 * or below.
 */
using System;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class MiniBossFlame : Gimmick
    {
        private int randomY;

        private int randomX;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // The sprite is cleared and the visual comes from particle 195 attached to the
            // animator's transform. Particle 80 is loaded here for Flame and 56 for GimDelete.
            this.Render.sprite = null;
            this.mySprites [0] = null;
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 195, -1f, this.Animator.transform);
            GameScene.Manager.PieceManager.action.LoadParticle (9);
            GameScene.Manager.PieceManager.action.LoadParticle (56);
            GameScene.Manager.PieceManager.action.LoadParticle (80);
            this.bossChild.Init (this, true);
            this.bossChild.SetHp (this.Hp, 5f, 0.1f, false);
        }

        public override void SkillWait(int round)
        {
            // round is not stored, so this boss keeps no wait count and still acts each turn.
            Debug.Log ("スキルWait");
            this.bossChild.SkillWait (2);
        }

        public override void SkillDamage()
        {
            this.Damage1 ();
        }

        public override void SkillDamage(int num)
        {
            // Taking num - 1 here, plus 1 in Damage1, removes num in total.
            this.Hp = this.Hp - num + 1;
            this.Damage1 ();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.Damage1 ();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.Damage1 ();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.Damage1 ();
        }


        public override void BeginOfTurn()
        {


        }

        public override void EndOfTurn()
        {

            this.BossAnimation ();
        }

        private void Damage1()
        {
            this.Hp -= 1;
            this.PlaySound (0, 0);
            this.bossChild.Damage (this.Hp, false);
            Debug.Log ("Imame Hp" +  this.Hp);
            // On the first death the code falls through, so particle 78 also plays for the killing
            // hit; a repeated death returns before it.
            if (this.Hp <= 0) {
                if (this.dead) {
                    return;
                }
                this.dead = true;
                this.bossChild.SetHp (this.Hp, 0.7f, 0.7f, false);
                this.GimDelete (this.Id, true, 56);
            }
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 78, -5f, null);
        }

        private void Flame(int x)
        {
            // x is the number of random normal pieces requested; null entries are skipped.
            var ran = GameScene.Manager.PieceManager.GetRandomPiece (PieceManager.PieceState.normal, x, true, 6);
            for (int i = 0; i < ran.Count; ++i) {
                if (ran [i]) {
                    ran [i].ChooseClass (ran [i].Position, GameScene.Manager.PieceDataManager.GetPieceData (161), false, false);
                    GameScene.Manager.PieceManager.action.InstantiateParticle (ran [i].Position,80, -5f, null);
                }
            }
        }

        private void DamageIdleReturn()
        {
            this.bossChild.Damage (this.Hp, true);
        }

        private void BossAnimation()
        {
            this.Situation = PieceManager.PieceSituation.Action;
            this.bossChild.ChildTrigger ();
        }

        public override void AnimCallFunc(int param)
        {

            if (param == 8003) {
                Flame (1);
                // Clears the Action state that BossAnimation set, unless Situation has changed
                // since then.
                if (this.Situation == PieceManager.PieceSituation.Action) {
                    this.Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
