/*
 * Fades three mask sprites together and moves pieces and gimmicks in front of or behind them for
 * skill effects. A fade is started by FadeIn or FadeOut and run by Update, which changes the
 * shared alpha each frame. When the frames run out, Update either calls the skill's AfterAnimation
 * or chains three steps: the stored fade-in action, a 40-frame fade-out, then the fade-out action.
 * The piece and gimmick helpers change sorting order through PieceManager.PieceMap or
 * GimmickManager.fixGimmicks and skip empty cells.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class ScreenMaskManager : Grid
	{
        /// <summary>
        /// Callback type for the actions run after a fade in and after the fade out that follows
        /// it.
        /// </summary>
        public delegate void AfterAction();
        private enum FadeType
        {
            FadeIn = 0,
            FadeOut = 1            
        }
        private FadeType fadeType;
        private AfterAction ActionAfterFadeIn;
        private AfterAction ActionAfterFadeOut;
        public GameObject mask;
        public GameObject mask1;
        public GameObject mask2;
        /// <summary>
        /// Frames left in the current fade; zero means no fade is running.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Alpha added to the masks on each frame of the fade.
        /// </summary>
        private float alphachange;
        /// <summary>
        /// When set, the end of a fade calls this skill's AfterAnimation, and the stored actions
        /// and fade type are ignored.
        /// </summary>
        private SubSkill skill=null;
		public ScreenMaskManager()
		{
		}

        void Update()
        {
            if (count > 0)
            {
                // Only the colour of mask is read; mask1 and mask2 are given the same colour, so
                // all three share one alpha.
                Color color = mask.GetComponent<SpriteRenderer>().color;
                color.a += alphachange;
                mask.GetComponent<SpriteRenderer>().color = color;
                mask1.GetComponent<SpriteRenderer>().color = color;
                mask2.GetComponent<SpriteRenderer>().color = color;
                count--;
                if (count == 0)
                {
                    if (skill != null)
                    {
                        skill.AfterAnimation();
                        return;
                    }
                    if (fadeType == FadeType.FadeIn)
                    {
                        // The fade-in action runs before the automatic fade-out starts, and the
                        // fade-out action runs only when that fade-out ends.
                        ActionAfterFadeIn();
                        FadeOut();
                    }
                    else if (fadeType == FadeType.FadeOut)
                    {
                        ActionAfterFadeOut();
                    }
                }
            }
        }
        public void Fade(int spendtime, float maskalphachange)
        {
            // The total alpha change is spendtime times maskalphachange. FadeIn adds 20 × 0.025 =
            // 0.5 and FadeOut removes 40 × 0.025 = 1.0, so from init's 0.5 a fade in reaches 1.0
            // and the following fade out ends at 0.0.
            count = spendtime;
            alphachange = maskalphachange;
        }
        public void appear()
        {
            mask.SetActive(true);
            mask1.SetActive(true);
            mask2.SetActive(true);
        }
        public void disappear()
        {
            mask.SetActive(false);
            mask1.SetActive(false);
            mask2.SetActive(false);
        }
        public void FadeIn(SubSkill s)
        {
            // fadeType is left unchanged because Update does not consult it while a skill is set.
            Fade(20, 0.025f);
            skill = s;
        }
        public void FadeIn(AfterAction ActionAfterFadeIn, AfterAction ActionAfterFadeOut)
        {
            Fade(20, 0.025f);
            this.ActionAfterFadeIn = ActionAfterFadeIn;
            this.ActionAfterFadeOut = ActionAfterFadeOut;
            fadeType = FadeType.FadeIn;
            // Clearing the skill makes Update follow the fade-type path instead of calling an
            // earlier skill.
            skill = null;
        }
        public void FadeOut(SubSkill s)
        {
            fadeType = FadeType.FadeOut;
            Fade(40, -0.025f);
            skill = s;
        }
        /// <summary>
        /// Started from Update after a delegate-driven fade in; it clears the skill so the fade-out
        /// action is used.
        /// </summary>
        private void FadeOut()
        {
            fadeType = FadeType.FadeOut;
            Fade(40, -0.025f);
            skill = null;
        }
        public void init()
        {
            // Sets all three masks to alpha 0.5, keeping the RGB of mask.
            Color color = mask.GetComponent<SpriteRenderer>().color;
            color.a = 0.5f;
            mask.GetComponent<SpriteRenderer>().color = color;
            mask1.GetComponent<SpriteRenderer>().color = color;
            mask2.GetComponent<SpriteRenderer>().color = color;
        }
        #region Piece
        /// <summary>
        /// ピースの演出のためにマスクを通常より前にする
        /// </summary>
        /// <param name="pieces"></param>
        /// <param name="num"></param>
        public void PieceUp(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                PieceUp(pieces[i]);
            }
        }
        /// <summary>
        /// ピースの演出のためにマスクを通常より前にする
        /// </summary>
        /// <param name="pieces"></param>
        public void PieceUp(int piece)
        {
            // Empty cells are skipped, so indices of cleared cells can be passed.
            if (PieceManager.PieceMap[piece] != null)
            {
                PieceManager.PieceMap[piece].ChangeOrderInLayer();
            }
        }
        /// <summary>
        /// ピースの演出のためにマスクを通常より後にする
        /// </summary>
        /// <param name="pieces"></param>
        /// <param name="num"></param>
        public void PieceDown(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                PieceDown(pieces[i]);
            }
        }
        public void PieceDown()
        {
            // Sweeps every cell of the board, width × height indices, resetting the order of each
            // piece present.
            for (int i = 0; i < width * height; i++)
            {
                PieceDown(i);
            }
        }
        /// <summary>
        /// ピースの演出のためにマスクを通常より後にする
        /// </summary>
        /// <param name="piece"></param>
        public void PieceDown(int piece)
        {
            if (PieceManager.PieceMap[piece] != null)
            {
                PieceManager.PieceMap[piece].ResetOrderInLayer();
            }
        }
        #endregion
        #region gimmick
        /// <summary>
        /// ギミック演出の直前で実行
        /// </summary>
        /// <param name="pieces"></param>
        /// <param name="num"></param>
        public void MoveGimmickUp(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                MoveGimmickUp(pieces[i]);
            }
        }
        /// <summary>
        /// ギミック演出の直前で実行
        /// </summary>
        /// <param name="pieces"></param>
        public void MoveGimmickUp(int piece)
        {
            // Works on the same PieceMap entries with the same calls as PieceUp.
            if (PieceManager.PieceMap[piece] != null)
            {
                PieceManager.PieceMap[piece].ChangeOrderInLayer();
            }
        }
        public void MoveGimmickDown(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                MoveGimmickDown(pieces[i]);
            }
        }
        public void MoveGimmickDown()
        {
            for (int i = 0; i < width * height; i++)
            {
                MoveGimmickDown(i);
            }
        }
        public void MoveGimmickDown(int piece)
        {
            if (PieceManager.PieceMap[piece] != null)
            {
                PieceManager.PieceMap[piece].ResetOrderInLayer();
            }
        }
        /// <summary>
        /// 今あるギミックを同時演出する時以外に使わないように
        /// </summary>
        /// <param name="pieces"></param>
        /// <param name="num"></param>
        public void FixGimmickUp(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                FixGimmickUp(pieces[i]);
            }
        }
        /// <summary>
        /// 今あるギミックを同時演出する時以外に使わないように
        /// </summary>
        /// <param name="pieces"></param>
        public void FixGimmickUp(int piece)
        {
            // Acts on fixed gimmicks in GimmickManager.fixGimmicks rather than on pieces, skipping
            // empty cells.
            if (GimmickManager.fixGimmicks[piece] != null)
            {
                GimmickManager.fixGimmicks[piece].ChangeOrderInLayer();
            }
        }
        public void FixGimmickDown(int[] pieces, int num)
        {
            for (int i = 0; i < num; i++)
            {
                FixGimmickDown(pieces[i]);
            }
        }
        public void FixGimmickDown()
        {
            // Resets the order of every fixed gimmick on the board.
            for (int i = 0; i < width * height; i++)
            {
                FixGimmickDown(i);
            }
        }
        public void FixGimmickDown(int piece)
        {
            if (GimmickManager.fixGimmicks[piece] != null)
            {
                GimmickManager.fixGimmicks[piece].ResetOrderInLayer();
            }
        }
        #endregion
        public void ToBlackImmediately()
        {
        }
        public void ToWhiteImmediately()
        {
        }
    }
}
