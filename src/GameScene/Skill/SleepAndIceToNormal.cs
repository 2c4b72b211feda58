/*
 * Converts random pieces in either of two configured states to a third state. Action repeats the
 * RandomSubSkill selection here: it scans through Chosen, caps with GetNumber, draws distinct
 * picks into xs and sets x. Act then plays hit particles on all picks at once. Each
 * AfterEachAnimation raises one piece. AfterAnimation lowers them, sets each to changeTo, drops
 * pieces and finishes.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class SleepAndIceToNormal : SubSkill
    {

        /// <summary>
        /// A piece qualifies when its state equals state1 or state2; picked pieces become changeTo.
        /// </summary>
        public PieceManager.PieceState state1;
        public PieceManager.PieceState state2;
        public PieceManager.PieceState changeTo;

        /// <summary>
        /// Board indices of the picks; only the first x entries are meaningful.
        /// </summary>
        protected int[] xs = new int[Grid.width * Grid.height];      //スキルにかかる座標の一時保存
        protected int x;                                               //スキルが当たる範囲
        protected int l;

        public override void Action(int num)
        {
            int[] array;
            int chosenAmount;
            int[] chosen = new int[Grid.width * Grid.height];
            int count = 0;
            int j;
            for (j = 0; j < Grid.width * Grid.height; j++)
            {	//ピースマップを走査してスキルが当たるものを配列に入れていく
                if (Chosen(j))
                {
                    chosen[count] = j;
                    count++;
                }
            }
            x = count;
            // Example: 6 candidates with effect value 2 gives 2 picks, and 1 candidate with effect
            // value 2 gives 1.
            if (count > GetNumber(num))
            {//チョイスした数が効果値より高かったらランダムにピックアップする
                chosenAmount = GetNumber(num);
            }
            else
            {
                chosenAmount = count;
            }
            array = new int[chosenAmount];
            // No candidates or an effect value of 0 ends the skill with no animation and no state
            // change.
            if (chosenAmount == 0 || num == 0)
            {
                FinishSkill();
                return;
            }
            // Draws until an unused index into chosen comes up; this ends because chosenAmount is
            // at most count.
            for (int i = 0; i < chosenAmount; i++)
            {//重複しないようにループ構造
                int num1;
                do
                {
                    num1 = UnityEngine.Random.Range(0, count);
                } while (!check(array, num1, i));
                xs[i] = chosen[num1];
                array[i] = num1;
            }
            x = chosenAmount;
            Act(num);
        }

        /// <summary>
        /// These are private helpers, not overrides, because this class derives from SubSkill
        /// directly.
        /// </summary>
        bool Chosen(int i)
        {
            Piece p = PieceManager.PieceMap[i];
            return p != null && (p.State == state1 || p.State == state2);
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
            for (int i = 0; i < x; i++)
            {
                // Every pick is changed only after the animation, then DropPiece fills the board.
                ChangeState(xs[i], changeTo);
            }
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
        /// <summary>
        /// Cap on picks; it defaults to the effect value.
        /// </summary>
        public virtual int GetNumber(int n)
        {
            return n;
        }
        /// <summary>
        /// Returns true when num is not among the first i entries.
        /// </summary>
        private bool check(int[] array, int num, int i)
        {
            for (int j = 0; j < i; j++)
            {
                if (num == array[j])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
