/*
 * A ribbon piece cleared by a skill, power or match. When cleared, it looks for a teddy_bear_comp
 * piece, marks it hotel_finish and flies to it. With none on the board, it only plays a sound.
 * When its animation raises event 99, it hits that target as a gimmick, which counts toward the
 * bear's ribbon tally, and then scales itself away.
 */
using GameScene.Manager;
using GameScene.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class TeddyRibbon : Gimmick
    {
        Piece tree = null;
        static AudioClip[] se = new AudioClip[5];

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }


        public override void SkillDelete()
        {
            DamageProcess();
        }
        /// <summary>
        /// Gimmick hits do nothing, so other gimmicks cannot clear the ribbon.
        /// </summary>
        public override void GimmickDamage(Piece gim = null)
        {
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
            if (!CheckTree())
            {
                PlaySound(1, 3);
                return;
            }

            if (dead)
                return;

            dead = true;

            PlaySound(1, 0);
        }

        bool CheckTree()
        {
            List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.teddy_bear_comp, 1, false);

            if (pieces.Count > 0)
            {
                // Setting the target to hotel_finish before the ribbon arrives marks it as already
                // claimed.
                pieces[0].state = PieceManager.PieceState.hotel_finish;
                PlaySound(0, 1);
                tree = pieces[0];
                // RemoveFromList detaches the ribbon from the board before MoveTo carries it to
                // the target over one second.
                Container.RemoveFromList();
                Container.MoveTo(pieces[0].Position, 1f, -2);
                return true;
            }
            return false;
        }
        public override void AnimCallFunc(int i)
        {
            if (i == 99)
            {
                if (tree)
                {
                    PlaySound(1, 2);
                    tree.GimmickDamage(Container);
                }
                Container.ScaleAndDestroy();
            }
        }
    }
}
