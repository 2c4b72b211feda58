/*
 * Shows two digit sprites on SpriteRenderers and animates them with DOTween. RenderSpriteNum
 * clamps both values at zero and picks the sprites, GoUp moves the object up one unit over one
 * second, and the Fade methods fade one or both digits or bring them back with Active. One sprite
 * table serves both digits, with the second digit offset by 6 into it.
 */
using DG.Tweening;
using UnityEngine;
namespace GameScene.Object
{
    public class HotelNumRender : MonoBehaviour
    {
        #region Field
        [SerializeField] GameObject num1;
        [SerializeField] GameObject num2;
        [SerializeField] Sprite[] mySprites;
        SpriteRenderer render1;
        SpriteRenderer render2;
        #endregion
        #region Method
        void Awake()
        {
            render1 = num1.GetComponent<SpriteRenderer>();
            render2 = num2.GetComponent<SpriteRenderer>();
            render1.sprite = mySprites[0];
            render2.sprite = mySprites[0];
        }

        /// <summary>
        /// 画像でカウント
        /// </summary>
        /// <param name="num"></param>
        /// <param name="num2"></param>
        void ImageNum(int num, int num2)
        {
            // The first digit indexes mySprites directly, so num must stay within the table.
            render1.sprite = mySprites[num];
            // num2 counts from index 6, so num2 = 2 uses mySprites[8].
            render2.sprite = mySprites[num2 + 6];
        }

        /// <summary>
        /// カウント出力
        /// </summary>
        /// <param name="num"></param>
        /// <param name="num2"></param>
        public void RenderSpriteNum(int num, int num2)
        {
            if (num <= 0) num = 0;
            if (num2 <= 0) num2 = 0;
            ImageNum(num, num2);
        }

        /// <summary>
        /// オブジェトを消す
        /// </summary>
        public void Delete()
        {
            num1.transform.localScale = Vector3.zero;
            num2.transform.localScale = Vector3.zero;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// スコアのY軸移動
        /// </summary>
        public void GoUp()
        {
            // The target is relative to the current height, so each call raises the object by
            // another unit.
            transform.DOLocalMoveY(transform.localPosition.y + 1, 1);
        }
        /// <summary>
        /// 透過
        /// </summary>
        public void Fade()
        {
            // Only the first renderer's fade destroys the object. Both fades last 0.5 seconds, so
            // they finish together.
            render1.DOFade(0, 0.5f).OnComplete(() => { Destroy(gameObject); });
            render2.DOFade(0, 0.5f);
        }
        /// <summary>
        /// 透過スコア1
        /// </summary>
        public void Fade(int param)
        {
            // param 0 fades the first digit, and any other value fades the second.
            if (param == 0) render1.DOFade(0, 0.5f);
            else render2.DOFade(0, 0.5f);
        }
        /// <summary>
        /// スコアを不透過にする
        /// </summary>
        public void Active()
        {
            render1.DOFade(1, 0.5f);
            render2.DOFade(1, 0.5f);
        }
        #endregion
    }
}
