/*
 * Base class for skills that hit a random set of board cells. Action asks the subclass's Chosen
 * about every cell and caps the number of candidates with GetNumber of the effect value. It then
 * draws that many distinct candidates at random into xs, sets x to their count and calls Act.
 * Subclasses read xs and x in their animation callbacks. FinishSkill deletes particles, returns
 * the game to Playing and hides the screen mask.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public abstract class RandomSubSkill : SubSkill
    {
        /// <summary>
        /// Board indices of the picked cells; only the first x entries are meaningful. It is sized
        /// to the whole board, so any number of picks fits.
        /// </summary>
        protected int[] xs = new int[Grid.width * Grid.height];      //スキルにかかる座標の一時保存
        /// <summary>
        /// Holds the candidate count first; after a successful draw it holds the number of picks.
        /// </summary>
        protected int x;                                               //スキルが当たる範囲
        protected int koukachi;                                        //効果値

        /// <summary>
        /// スキル範囲に含めるかを指定する
        /// </summary>
        /// <param name="i">盤面の番号</param>
        /// <returns></returns>
        public abstract bool Chosen(int i);
        /// <summary>
        /// PieceMapの番号
        /// </summary>
        /// <param name="i">スキルの当たる位置を指定する</param>
        public abstract void Act(int i);
        public override void Action(int num)
        {
            // The raw effect value is kept for subclasses before any GetNumber adjustment.
            koukachi = num;
				int j;
				int[] array;
				int chosenAmount;
				int[] chosen = new int[Grid.width * Grid.height];
				int count = 0;
				
				for (j = 0; j < Grid.width * Grid.height; j++)
				{	//ピースマップを走査してスキルが当たるものを配列に入れていく
					if (Chosen(j))
					{
						chosen [count] = j;
							count++;
						}
					}
					x = count;
					// Example: 10 candidates with GetNumber 3 gives chosenAmount 3, and 2
					// candidates with GetNumber 3 gives 2. GetNumber runs once in the test and
					// again in this branch.
					if (count > GetNumber(num))
					{//チョイスした数が効果値より高かったらランダムにピックアップする
						chosenAmount = GetNumber(num);
					}else{
						chosenAmount = count;
					}
					array = new int[chosenAmount];
					
						// With no candidates or an effect value of 0, the skill ends without Act.
						// xs is left untouched and x still holds the candidate count.
						if (chosenAmount == 0 || num == 0)
						{//除外するパネルしかなかったら終了
							FinishSkill();
							return;	
						}
							
						// Rejection sampling draws indices into chosen until one is not already in
						// array. Random.Range with ints excludes its upper bound, so num1 is from
						// 0 to count-1. The loop ends because chosenAmount never exceeds count.
						for (int i = 0; i < chosenAmount; i++)
						{//重複しないようにランダム処理
							int num1;
							do
							{
								num1 = Random.Range(0, count);
							} while (!check(array, num1, i));
							xs[i] = chosen[num1];
							array[i] = num1;
						}
						x = chosenAmount;
						
						// Act gets the effect value; the picked cells are in xs[0..x-1].
						Act(num);
					}	
				
				
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
        /// <summary>
        /// By default, the cap on picks is the effect value itself; subclasses override this to
        /// change it.
        /// </summary>
        public virtual int GetNumber(int n)
        {
            return n;
        }
        /// <summary>
        /// Returns true when num is not among the first i entries of array.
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
