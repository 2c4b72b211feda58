/*
 * A piece that, on its first hit of any kind, marks itself dead and moves to a random santa piece
 * if one exists; match hits also play its sound. The dead flag turns every later hit into a no-op.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
    public class Tonakai : Gimmick
    {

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
            PlaySound(0, 0);
            DamageProcess();
        }

        void DamageProcess()
        {
            if (dead)
                return;

            dead = true;
            List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.santa, 1, false);


            // With no santa on the board, the piece is only marked dead and stays where it is.
            if (pieces.Count > 0)
            {
                Container.MoveToLocation(pieces[0]);
            }
        }
    }
}
