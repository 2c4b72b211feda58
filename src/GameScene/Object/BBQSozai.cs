/*
 * Runs an item piece that loses one Hp per hit. On reaching zero, it looks for a piece in state
 * Tg[0] that still lacks this item's Acquisition flag. If one is found, the item sets the flag,
 * leaves the piece list and eases onto it. On animation event 99 it hits that piece with
 * GimmickDamage if its state is unchanged, then disappears. With no such piece it is simply
 * removed.
 */
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene.Object
{
    public class BBQSozai : Gimmick
    {
        private Piece tree; //木

        //フォルト生成時に親：動作を変更
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {

        }
        public override void SkillDelete()
        {
            DamageProcess();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }
        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        void DamageProcess()
        {
            Hp -= 1;
            PlaySound(0, 0);
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5);
            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;   
                if (CheckTree()) return;
                Container.ScaleAndDestroy();
            }
        }

        bool CheckTree()
        {
            List<Piece> ap = PieceManager.GetRandomPiece((PieceManager.PieceState)Tg[0], 81, false, 6);
            for (int i = 0; i < ap.Count; i++)
            {
                if (ap[i])
                {
                    // The flag is set before the item arrives, so another item with the same
                    // Acquisition picks a different target or none.
                    if (ap[i].theOne.sozai[Acquisition] != 1)//相手に素材がないなら
                    {
                        ap[i].theOne.sozai[Acquisition] = 1;//素材のセットをして
                        tree = ap[i];
                        Container.RemoveFromList();
                        Util.MoveToEase(Container, ap[i].Position, 1);//焼き木を親に
                        return true;
                    }
                }
            }
            return false;
        }
        public override void AnimCallFunc(int i)
        {
            if (i == 99)
            {
                if (tree)
                {
                    // The state is checked again because the target may have changed during the
                    // move.
                    if ((int)tree.State == Tg[0])
                    {
                        PlaySound(1,1);
                        tree.GimmickDamage(Container);
                    }
                }
                Container.ScaleAndDestroy();
            }
        }
    }
}
