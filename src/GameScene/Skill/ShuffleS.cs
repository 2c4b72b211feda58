/*
 * Shuffles the types among normal pieces behind a screen fade. Action starts FadeIn. The first
 * AfterAnimation starts FadeOut and a 10-frame countdown in Update, which starts the Shuffle
 * coroutine when it ends. The second AfterAnimation resets the mask and calls FinishSkill.
 * statenumber is shared by the coroutine and FinishSkill, and whichever of the two finishes second
 * sets the game back to Playing.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class ShuffleS : SubSkill
    {

        /// <summary>
        /// Counts AfterAnimation calls, to tell the end of the fade-in from the end of the
        /// fade-out.
        /// </summary>
        int k;
        /// <summary>
        /// Stays 0 until the first of Shuffle and FinishSkill completes.
        /// </summary>
        int statenumber;
        AudioSource Audio;
        /// <summary>
        /// Frames left before the shuffle starts; 0 means idle.
        /// </summary>
        int count;
        
        void Update()
        {
            if (count > 0)
            {
                count--;
                if (count == 0)
                {
                    // The string form of StartCoroutine needs this name to match the coroutine
                    // method.
                    StartCoroutine("Shuffle");
                }
            }
        }

        public override void Action(int num)
        {
            k = 0;
            statenumber = 0;
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().FadeIn(this);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.shuffle);
        }

        IEnumerator Shuffle()
        {
            int[] shooted = new int[Grid.width * Grid.height];
            int[] type = new int[Grid.width * Grid.height];
            int numberoftype = 0;
            // type lists the indices of normal pieces, and t lists their types in the same order.
            PieceManager.PieceType[] t = new PieceManager.PieceType[Grid.width * Grid.height];
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                if (PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal)
                {//通常のピースを集める
                    type[numberoftype] = i;
                    t[numberoftype] = PieceManager.PieceMap[i].Type;
                    numberoftype++;
                }
            }
            // Each normal piece gets the type of a random, not yet used donor, 0.03 s apart, so
            // the types are permuted. Example: types A, B, C with draws 2, 0, 1 become C, A, B.
            for (int i = 0; i < numberoftype; i++)
            {//一つ一つ走査していく
                yield return new WaitForSeconds(0.03f);
                int num1;
                do
                {
                    num1 = Random.Range(0, numberoftype);
                } while (!check(shooted, num1, i));
                shooted[i] = num1;

				// Types come from t, copied before the loop, so pieces already changed do not
				// affect later draws.
				PieceManager.PieceMap[type[i]].ChangeState(PieceManager.PieceState.normal,t[num1]);
				PieceManager.PieceMap[type[i]].StartChangeAnimation();
				

			}
			// RuleCheck runs only after every type has changed, so each check sees the final
			// board.
			for (int j = 0; j < 81; j++){
			
				if (PieceManager.PieceMap[j] != null){
					PieceManager.PieceMap[j].RuleCheck();
				}
			}
			if (statenumber == 0)
            {
                statenumber++;
            }
            else
            {
                GameManager.SetState(GameState.Playing);
            }

        }

        public override void AfterAnimation()
        {	
            if (k == 0)
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().FadeOut(this);
                count = 10;
                k++;
            }
            else
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().init();
                FinishSkill();
            }
        }

        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
            if (statenumber == 0)
            {
                statenumber++;
            }
            else
            {
                GameManager.SetState(GameState.Playing);
            }
        }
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
