/*
 * Deletes note cells, preferring those whose Acquisition matches the karaoke machine on the board.
 * BeginAction reads the machine's Acquisition and picks EffectValue matching notes. If
 * RandomSelect's out count is positive, it picks that many more from the non-matching notes.
 * ParticleAfter deletes the picked pieces and calls DropPieceW.
 */
using System.Collections.Generic;
using GameScene.Object;
using GameScene.Manager;


namespace GameScene.Skill
{
    public class KaraokeSuport : SubSkill
    {

        /// <summary>
        /// This is a field, not a local: if no machine is found, the value from the previous
        /// activation, or 0 on the first one, stays in use.
        /// </summary>
        int KaraokeMachineMode;

        List<int> DeletePiece;

        // スキルで変化するマスの属性を指定
        public bool PreferentialChosen(Piece piece)
        {
            if(piece == null)
            {
                return false;
            }
            return (piece.State == PieceManager.PieceState.onpu && piece.theOne.Acquisition == KaraokeMachineMode);
        }

        public bool SecondChosen(Piece piece)
        {
            if (piece == null)
            {
                return false;
            }
            return (piece.State == PieceManager.PieceState.onpu && piece.theOne.Acquisition != KaraokeMachineMode);
        }

        protected override void BeginAction()
        {
            // 最初にマシンの属性を取る
            DeletePiece = new List<int>();

            // If more than one machine is on the board, the last one in index order sets the mode.
            for(int p = 0; p < Grid.width * Grid.height; p++)
            {
                Piece piece = PieceManager.PieceMap[p];
                if (piece == null) { continue; }
                if(piece.State == PieceManager.PieceState.karaoke_machine)
                {
                    KaraokeMachineMode = piece.theOne.Acquisition;
                }
            }

            // 優先条件に合致する音符マスが EffectValue 以上の場合 EffectValueだけ削除する
            // それ以下の場合は 優先条件に合致する音符マスを指定してから SecondChosen を利用して条件に合致する音符マスを選出する
            int[] ValidPiece = NominationFiltering(PreferentialChosen);

            int SelectPiecePower = EffectValue;

            int SelectPiecePower2;
            DeletePiece = new List<int>(RandomSelect(ValidPiece, SelectPiecePower, out SelectPiecePower2));
            // A positive out count becomes the number drawn through SecondChosen; the two filters
            // exclude each other, so no cell can be picked twice.
            if(SelectPiecePower2 > 0)
            {
                ValidPiece = NominationFiltering(SecondChosen);

                SelectPiecePower = SelectPiecePower2;
                DeletePiece.AddRange(RandomSelect(ValidPiece, SelectPiecePower));
            }

            ParticlePlay(DeletePiece.ToArray(), ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Count; i++)
            {
                Piece piece = PieceManager.PieceMap[DeletePiece[i]];
                if(piece != null)
                {
                    piece.SkillDelete();
                }
            }

            PieceManager.action.DropPieceW();
        }
    }
}
