/*
 * A one-shot gimmick: the first skill delete, gimmick hit or power hit plays a sound and particle
 * and calls ScaleAndCallBack(0.7f) on its container. When animation event 122 arrives, the cell
 * turns into the piece Tg[0] identifies.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class MilkBottle : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Animator.runtimeAnimatorController = GameScene.Manager.PieceManager.action.GetAnimator(0);
        }

        public override void SkillDelete ()
        {
            DamageProcess ();
        }

        public override void GimmickDamage(Piece piece)
        {
            DamageProcess ();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess ();
        }

        private void DamageProcess()
        {
            // The dead flag makes every later hit do nothing, so the effects run once.
            if (dead) {
                return;
            }
            dead = true;
            PlaySound (0, 0);
            GameScene.Manager.PieceManager.action.InstantiateParticle (this.Position, 77, -5f, null);
            Container.ScaleAndCallBack (0.7f);
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 122) {
                DeleteCube ();
            }
        }

        private void DeleteCube()
        {
            // Replaces this piece in place at LastPos with the data Tg[0] gives.
            this.Container.ChooseClass(LastPos, GameScene.Manager.PieceDataManager.GetPieceData (Tg [0]),false,false);
        }
    }
}
