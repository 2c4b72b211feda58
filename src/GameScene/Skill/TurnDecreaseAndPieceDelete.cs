/*
 * Destroys a random set of distinct ordinary pieces and then applies the turn change. Action
 * multiplies the input by 5, gathers every eligible cell index into candidate, and picks
 * min(count, GetNumber(scaled)) of them without repetition into xs. It then sets l back to the
 * unscaled input and starts a simultaneous hit particle. After the animation, AfterAnimation
 * destroys the picked pieces, sets MoveCount to -l, drops the board and returns to Playing.
 * GetNumber is virtual, so subclasses can change how many pieces a scaled value asks for.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class TurnDecreaseAndPieceDelete : SubSkill
    {
        protected int x;//消去対象要素番号列の長さ
        protected int l;//消去する目標手数
        protected int[] xs = new int[Grid.width * Grid.height];//消去対象駒要素番号列

        public override void Action(int num)
        {
            // Example: Action(2) asks for 10 pieces; with only 6 candidates, 6 are picked, and l
            // later becomes 10 / 5 = 2.
            num = num * 5;
            int[] numbers;
            int num1;

            int[] candidate = new int[Grid.width * Grid.height];//まずは候補バレ番号のキュー
            int count = 0;
            int num2;
            for (num2 = 0; num2 < Grid.width * Grid.height; num2++)
            {
                if (Chosen(num2))
                {
                    candidate[count] = num2;
                    count++;
                }
            }

            x = count;

            //選択肢の数が要求されたもの以下なら
            if (count <= GetNumber(num))
            {
                num1 = count;
            }
            else
            {
                num1 = GetNumber(num);
            }

            numbers = new int[num1];

            // With no candidates or a zero request, the skill ends at once with no animation and
            // no turn change.
            if (num1 == 0 || num == 0)
            {
                FinishSkill();
                return;
            }

            for (int i = 0; i < num1; i++)//候補から消費数だけ番号を取得
            {
                // Rerolls until the candidate slot is not among the first i already taken, so each
                // piece is picked at most once; this ends because num1 never exceeds count.
                do
                {
                    num2 = Random.Range(0, count);

                }

                while (!check(numbers, num2, i));

                xs[i] = candidate[num2];
                // numbers holds candidate slots, while xs holds the matching board indices.
                numbers[i] = num2;//リストに乗ってない候補の番号を教える
            }

            x = num1;

            l = num / 5;

            Act(num);
        }

        /// <summary>
        /// Only non-empty cells in one of the seven listed states qualify; every other state is
        /// left alone.
        /// </summary>
        bool Chosen(int i)
        {
            Piece piece = PieceManager.PieceMap[i];
            return piece != null && (piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical
                || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece || piece.State == PieceManager.PieceState.dyna);
        }

        void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            //駒を消し飛ばす
            for (int i = 0; i < x; i++)
            {
                DestroyPiece(xs[i]);
            }
            // Because l was set back to the unscaled input, Action(2) ends with MoveCount set to
            // -2.
            GameManager.action.MoveCount=-l;
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();

        }

        public virtual int GetNumber(int n)
        {
            return n;
        }

        /// <summary>
        /// Returns true when num is not among the first i entries, which is the opposite sense of
        /// TapGetter's similar helper.
        /// </summary>
        bool check(int[] array, int num, int i)//すでに指定したブロックか判定かける関数
        {
            for (int a = 0; a < i; a++)
            {
                if (num == array[a])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
