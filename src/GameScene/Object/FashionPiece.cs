/*
 * Usual piece that sets Match on creation and shows particle effect 205 at its position when
 * PieceAction runs.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    // イベント周のボス用エフェクト付きピース
    public class FashionPiece : UsualPiece
    {
        // Use this for initialization
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Match = true;
        }

        // 死ぬ時に実行される
        public override void PieceAction()
        {
            this.Damage();
        }

        private void Damage()
        {
            PieceManager.action.InstantiateParticle(this.Position, 205, -5);
        }
    }
}
