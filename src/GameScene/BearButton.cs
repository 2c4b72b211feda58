/*
 * Turns any hit into a one-time removal. If a teddy_bear piece is on the board, the button leaves
 * the piece list and eases onto the first one found. When AnimCallFunc then gets 99, it hits that
 * piece with GimmickDamage and disappears. With no teddy_bear it is removed, unless
 * Container.CheckTarget() returns true.
 */
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;


namespace GameScene
{
    namespace Object
    {

        public class BearButton : Gimmick
        {
            private Piece tree; //てでぃべあ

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
                // dead is set before anything else, so later hits do nothing.
                if (dead) return;
                dead = true;
                PlaySound(0, 0);
                if (CheckTree()) return;
                if (Container.CheckTarget()) return;
                Container.ScaleAndDestroy();
            }
            bool CheckTree()
            {
                // Scans cells 0..80 in order and takes only the first teddy_bear.
                for (int i = 0; i < 81; i++)
                {
                    Piece treeP = PieceManager.PieceMap[i];
                    if (treeP)
                    {
                        if (treeP.state == PieceManager.PieceState.teddy_bear)
                        {
                            PlaySound(1, 1);
                            tree = treeP;
                            Container.RemoveFromList();
                            Util.MoveToEase(Container, treeP.Position, 1);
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
                    // The button is destroyed on event 99 even when no target was stored.
                    if (tree)
                    {
                        PlaySound(2, 2);
                        tree.GimmickDamage(Container);
                    }
                    Container.ScaleAndDestroy();
                }
            }
        }

    }
}
