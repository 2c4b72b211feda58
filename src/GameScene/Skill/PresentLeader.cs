/*
 * Turns a random subset of pieces whose state is listed in the inspector-set sourcePiece list into
 * special pieces. BeginAction filters candidate indices with Chosen, picks EffectValue of them at
 * random into ChangePiece and plays a flash particle on them. ParticleAfter later reads that same
 * ChangePiece array, rolls a new state for each piece and then drops the board. ParticleAfter
 * therefore relies on BeginAction having filled ChangePiece first.
 */
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    ///<summary>
    /// プレゼントリーダーの能力（効果はクリスマスプレゼントの生成）
    ///</summary>
    public class PresentLeader : SubSkill
    {
        /*変化前のピース候補*/
        [SerializeField]
        private List<PieceManager.PieceState> sourcePiece;
        /*変化が適用されるピースの配列*/
        private int[] ChangePiece;

        /*ピースが変化対象かどうかのチェック関数*/
        public bool Chosen(Piece piece)
        {
            return sourcePiece.Contains(piece.State);//変化対象かどうか確認
        }

        /*変化対象の探索、変化するピースの選定、変化前エフェクトの実行*/
        protected override void BeginAction()
        {
            // Chosen is passed as the predicate, so only pieces whose State appears in sourcePiece
            // become candidates.
            int[] sourceIndex = NominationFiltering(Chosen);
            int SelectCount = EffectValue;

            // Kept in a field because ParticleAfter, which runs after the flash, changes exactly
            // these indices.
            ChangePiece = RandomSelect(sourceIndex, SelectCount);
            ParticlePlay(ChangePiece, ParticleType.flash);
        }

        /*ピースの変化と落下処理*/
        protected override void ParticleAfter()
        {
            for (int index = 0; index < ChangePiece.Length; index++)
            {
                PieceChange(PieceManager.PieceMap[ChangePiece[index]]);
            }

            // The drop runs once after every selected piece has changed, not once per piece.
            PieceManager.action.DropPiece(0.38f);


        }

        /*ピースの変化処理*/
        private void PieceChange(Piece piece)
        {
            /*演出用に変化結果をあらかじめここで決めておく*/
            int result = Random.Range(0, 100);

            // result (0..99) is split into consecutive bands by subtracting each band's width: 20
            // gives eviPiece with 1, 25 eviPiece with 2, 35 eviPiece with 3, 7 vertical arrow, 7
            // horizontal arrow, 4 bomb, and the remaining 2 (98, 99) rainbow. Example: 50 fails
            // the first band and becomes 30, fails the second and becomes 5, then lands in
            // eviPiece with 3.
            if (result < 20)
            {
                piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type, 1);
                return;
            }
            result -= 20;

            if (result < 25)
            {
                piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type, 2);
                return;
            }
            result -= 25;

            if (result < 35)
            {
                piece.ChangeState(PieceManager.PieceState.eviPiece, piece.Type, 3);
                return;
            }
            result -= 35;

            if (result < 7)
            {
                piece.ChangeState(PieceManager.PieceState.arrowVertical, piece.Type, 1);
                return;
            }
            result -= 7;

            if (result < 7)
            {
                piece.ChangeState(PieceManager.PieceState.arrowHorizontal, piece.Type, 1);
                return;
            }
            result -= 7;

            if (result < 4)
            {
                piece.ChangeState(PieceManager.PieceState.bomb, piece.Type, 1);
                return;
            }

            piece.ChangeState(PieceManager.PieceState.rainbow, piece.Type, 1);
            return;
        }

    }
}
