/*
 * Shows a number of up to two digits with SpriteRenderers on a dynamite counter. num1 holds the
 * units digit and sits centred for one-digit values. When the value exceeds 9, the tens object
 * num2 is scaled up and num1 shifts right to posNum1, so the two digits sit side by side.
 * RenderSpriteNum drives ImageNum and CheckNum, and its secondNum flag stops the layout from
 * switching and keeps the tens digit shown.
 */
using UnityEngine;

namespace GameScene.Object
{
    public class DynaNumRender : MonoBehaviour
    {
        #region Field
        [SerializeField] GameObject num1;
        [SerializeField] GameObject num2;
        [SerializeField] Sprite[] mySprites;
        SpriteRenderer render1;
        SpriteRenderer render2;
        //逐次代入の変数
        Vector3 posNum1 = new Vector3(0.11f, 0f, 0f);
        Vector3 normal = new Vector3(1, 1, 1);
        bool lenghtCheck;
        bool noDeact = false;

        #endregion
        #region Method
        private void Awake()
        {
            render1 = num1.GetComponent<SpriteRenderer>();
            render2 = num2.GetComponent<SpriteRenderer>();
            render1.sprite = mySprites[0];
            render2.sprite= mySprites[0];
            // The tens digit starts hidden, which matches the initial false value of lenghtCheck.
            num2.transform.localScale=Vector3.zero;
        }

        /// <summary>
        /// 画像カウント
        /// </summary>
        /// <param name="num"></param>
        void ImageNum(int num) {
            // Counts below zero are drawn as 0.
            if (num <= 0) num = 0;
            CheckNum(num);
            render1.sprite = mySprites[num % 10];
            // For 23, the units renderer gets sprite 3 and the tens renderer gets sprite 2. The
            // tens sprite is only updated above 9.
            if (9 < num) render2.sprite = mySprites[(num / 10)];
        }
        /// <summary>
        /// 画像の深度
        /// </summary>
        /// <param name="num"></param>
        void CheckNum(int num)
        {
            if (noDeact) return;
            if (9 < num)
            {
                // Transforms change only when the digit count flips between one and two.
                // lenghtCheck records the current layout.
                if(!lenghtCheck)
                {
                    num2.transform.localScale = normal;
                    num1.transform.localPosition = posNum1;
                }
                lenghtCheck = true;
            }
            else
            {
                if(lenghtCheck)
                {
                    num2.transform.localScale = Vector3.zero;
                    // Moves the units digit back to the centre when only one digit remains.
                    num1.transform.localPosition=Vector3.zero;
                }
                lenghtCheck = false;
            }
        }
        /// <summary>
        /// カウント出力
        /// </summary>
        /// <param name="num"></param>
        public void RenderSpriteNum(int num,bool secondNum=false)
        {
            // noDeact is set before ImageNum, so CheckNum already sees the new mode on this call.
            noDeact=secondNum;
            ImageNum(num);
            if (noDeact)num2.transform.localScale=normal;
        }
        /// <summary>
        /// オブジェクトを消す
        /// </summary>
        public void Delete()
        {
            num1.transform.localScale=Vector3.zero;
            num2.transform.localScale=Vector3.zero;
            gameObject.SetActive(false);
        }
        /// <summary>
        /// 処理入力
        /// </summary>
        /// <param name="fade"></param>
        public void noImgae(bool fade)
        {
            if (fade)
            { 
                gameObject.SetActive(true); 
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
