/*
 * Draws a count of up to two digits with sprite images on UI Images and fills a bar by the ratio
 * of the current count to the first count it received. RenderSpriteNum is the entry point. It
 * passes through ImageNum, which sets the digit sprites and the bar, and CheckNum, which shows the
 * tens digit by scale only while the value is above 9, unless the second-number mode keeps it
 * shown.
 */
using GameScene.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace GameScene.Object
{
    public class BigBossRender : MonoBehaviour
    {
        #region Field
        Vector3 normal = Vector3.zero;
        public int startHp = 1;
        [SerializeField] GameObject num1;
        [SerializeField] GameObject num2;
        [SerializeField] Sprite[] mySprites;
        Image render1;
        Image render2;
        [SerializeField] Image bar;
        bool lenghtCheck;
        bool first;
        bool noDeact = false;
        #endregion
        #region Method
        private void Awake()
        {
            render1 = num1.GetComponent<Image>();
            render2 = num2.GetComponent<Image>();

            render1.sprite = mySprites[0];
            render2.sprite= mySprites[0];

            // Keeps the tens digit's designed scale so CheckNum can restore it, then hides the
            // digit at zero scale.
            normal = num1.transform.localScale;
            num1.transform.localScale=Vector3.zero;
        }

        /// <summary>
        /// 画像でカウント
        /// </summary>
        /// <param name="num"></param>
        void ImageNum(int num) {
            // The first value rendered becomes the bar's full amount. For example, a first call
            // with 40 and a later call with 10 give a fillAmount of 10 / 40 = 0.25.
            if (!first) startHp = num;
            first = true;
            if (num <= 0) num = 0;
            CheckNum(num);
            // The units digit is num % 10 and the tens digit is num / 10, so 37 shows sprites 3
            // and 7.
            render2.sprite = mySprites[num % 10];
            if (num > 9)  render1.sprite = mySprites[(num / 10)];
            // Keeps the division below from using a zero or negative starting value.
            if (startHp <= 0) startHp = 1;
            bar.fillAmount = (float)(num * 1) / (float)startHp;

        }
        /// <summary>
        /// 画像の深度
        /// </summary>
        /// <param name="num"></param>
        void CheckNum(int num)
        {
            // lenghtCheck records whether the tens digit is shown, so its scale is written only
            // when that state flips.
            if (noDeact) return;
            if (num > 9)
            {
                if (!lenghtCheck) num1.transform.localScale = normal;
                lenghtCheck = true;
            }
            else
            {
                if (lenghtCheck) num1.transform.localScale = Vector3.zero;
                lenghtCheck = false;
            }
        }

        /// <summary>
        /// カウント出力
        /// </summary> 
        public void RenderSpriteNum(int num,bool secondNum=false)
        {
            // With secondNum true, CheckNum does nothing and the tens digit is forced visible even
            // below 10, showing whichever tens sprite was last set.
            noDeact = secondNum;
            ImageNum(num);
            if (noDeact)num1.transform.localScale = normal;
        }
        /// <summary>
        /// オブジェクトを消す
        /// </summary>
        public void Delete()
        {
            // Both digits are shrunk before deactivation, so a later reactivation through noImgae
            // starts with them hidden.
            num1.transform.localScale = Vector3.zero;
            num2.transform.localScale = Vector3.zero;
            gameObject.SetActive(false);
        }
        /// <summary>
        /// 処理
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
