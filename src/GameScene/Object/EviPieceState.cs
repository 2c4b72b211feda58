/*
 * On its first PieceAction, this piece marks itself dead, calls PieceManager.action.GenerateMarco
 * with its position, container rotation, 2 and Acquisition, then stores Acquisition in
 * GameManager.action.EviCount.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class EviPieceState : UsualPiece
    {
        public EviPieceState()
        {
        }
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }
        public override void PieceAction()
        {
            DamageProcess();
        }
        void DamageProcess()
        {
            // Later calls return here, so GenerateMarco and the EviCount write happen once per
            // piece.
            if (dead) return;
            dead = true;
            PieceManager.action.GenerateMarco(Position
                ,Container.transform.rotation
                ,2
                ,Acquisition);
            GameManager.action.EviCount = Acquisition;
        }
    }
}
