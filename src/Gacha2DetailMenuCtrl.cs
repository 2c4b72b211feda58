/*
 * Shows a drawn card's detail screen over the result screen. Open stores the card, starts loading
 * its art, sets the affiliation image and hands the card to Gacha2DetailCardData for the texts. It
 * then plays the transition: the big image panel closes, a white overlay fades in fully, and the
 * detail fades in while the overlay fades out. OnTapBack plays the same transition with the detail
 * fading out. The stored card goes to the big image panel when a larger view is asked for.
 */
using System.Collections;
using torretroLib;
using Dialogue;
using DG.Tweening;
using Gacha;
using multi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ガチャのカード詳細画面を制御する
/// </summary>
public class Gacha2DetailMenuCtrl : SingletonMonoBehaviour<Gacha2DetailMenuCtrl>
{
    /// <summary>
    /// スキルレベルの数字Sprites
    /// </summary>
    public Sprite[] SkillLevelNumbers;

    /// <summary>
    /// キャラクターレベルの数字Sprites
    /// </summary>
    public Sprite[] LevelNumbers;

    /// <summary>
    /// ゲージの数字Sprites
    /// </summary>
    public Sprite[] GaugeNumbers;

    /// <summary>
    /// スキルTypeの数字Sprites
    /// </summary>
    public Sprite[] SkillPowerNumbers;

    /// <summary>
    /// 所持数の数字Sprite
    /// </summary>
    public Sprite[] ForNumberOfCard;

    /// <summary>
    /// Sprites indexed by the card's affiliation value, which must lie within the array.
    /// </summary>
    public Sprite[] AffiliationSet;

    /// <summary>
    /// データ格納クラス
    /// </summary>
    [SerializeField]
    private Gacha2DetailCardData data;
    
    /// <summary>
    /// White overlay whose alpha drives the transition; it blocks raycasts only while fading.
    /// </summary>
    [SerializeField]
    private Image white;

    /// <summary>
    /// キャンバスグループ
    /// </summary>
    private CanvasGroup canvasGroup;

    /// <summary>
    /// 所属
    /// </summary>
    [SerializeField]
    private Image affiliation;

    /// <summary>
    /// キャラクター画像
    /// </summary>
    [SerializeField]
    private Image characterImage;

    /// <summary>
    /// 大きいカード画像のパネル
    /// </summary>
    [SerializeField]
    private Gacha2BigImagePanel bigImagePanel;

    /// <summary>
    /// Seconds for one full fade of the overlay or the detail panel.
    /// </summary>
    [SerializeField]
    private float whiteDuration = 0.3f;
    private DataManager.Card card;


    /// <summary>
    /// コンポーネントを取得する
    /// </summary>
    private void Awake()
    {
        /* コンポーネント取得 */
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Opens the specified card.
    /// </summary>
    /// <param name="card">Card.</param>
    public void Open(DataManager.Card card)
    {
        this.card = card;
        // The art loads in a coroutine, so the transition can start before it arrives.
        setCardInfo(card);
        StartCoroutine(gotoDetail());
    }

    /// <summary>
    /// カードの詳細をセット
    /// </summary>
    /// <param name="card"></param>
    private void setCardInfo(DataManager.Card card)
    {
        // リソースをセットする
        StartCoroutine(setCardResource(characterImage, card));
        // 所属をセットする
        affiliation.sprite = AffiliationSet[card.affiliation];
        // 各データをセットする
        data.setCard(card);
    }

    /// <summary>
    /// カードのリソースをセットする
    /// </summary>
    /// <param name="image">キャラクター画像の Image</param>
    /// <param name="card">カード</param>
    private IEnumerator setCardResource(Image image, DataManager.Card card)
    {
        Debug.Log("<color=green>ImageName</color>" + card.SystemName + "_card");
        // Art is looked up as SystemName + "_card", from cache when present, else downloaded; a
        // download result that is not a Sprite leaves the image empty.
        if (DLManager.CacheFileCheck(card.SystemName + "_card"))
        {
            image.sprite = DLManager.LoadCache(card.SystemName + "_card", ".png");
        }
        else
        {
            var co = DLManager.Instance.WWWSpriteDL(card.SystemName + "_card", FileMoveWatcher.FileType.none, ".png");
            yield return StartCoroutine(co);
            image.sprite = co.Current as Sprite;
        }
    }
    
    private IEnumerator gotoDetail()
    {
        // Hides any big image left open, without a fade.
        bigImagePanel.CloseImmediately();
        yield return StartCoroutine(whiteIn());
        // Not awaited, so the detail fades in under the overlay while it fades out; both use
        // whiteDuration and end about together.
        StartCoroutine(increaseAlpha());
        yield return StartCoroutine(whiteOut());
    }
    
    public void OnTapBack()
    {
        StartCoroutine(goBackToResult());
    }

    private IEnumerator goBackToResult()
    {
        yield return StartCoroutine(whiteIn());
        StartCoroutine(decreaseAlpha());
        yield return StartCoroutine(whiteOut());
    }

    private IEnumerator whiteIn()
    {
        // Raycasts are blocked during the fade so taps cannot reach the screen beneath; each frame
        // adds deltaTime / whiteDuration to alpha.
        white.raycastTarget = true;
        while (white.color.a < 1)
        {
            Color alphaDiff = new Color(0, 0, 0, 1 * Time.deltaTime / whiteDuration);
            white.color += alphaDiff;
            yield return null;
        }
        white.raycastTarget = false;
    }


    private IEnumerator whiteOut()
    {
        white.raycastTarget = true;
        while (white.color.a > 0)
        {
            Color alphaDiff = new Color(0, 0, 0, 1 * Time.deltaTime / whiteDuration);
            white.color -= alphaDiff;
            yield return null;
        }
        white.raycastTarget = false;
    }
    
    private IEnumerator increaseAlpha()
    {
        while (canvasGroup.alpha < 1)
        {
            float alphaDiff = (1 * Time.deltaTime) / whiteDuration;
            canvasGroup.alpha += alphaDiff;
            yield return null;
        }

        activateDetail();
    }

    private void activateDetail()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    private IEnumerator decreaseAlpha()
    {
        // Input is turned off before the fade, unlike the fade-in, which enables it only at the
        // end.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        while (canvasGroup.alpha > 0)
        {
            float alphaDiff = (1 * Time.deltaTime) / whiteDuration;
            canvasGroup.alpha -= alphaDiff;
            yield return null;
        }

        deactivateDetail();
    }

    private void deactivateDetail()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// 大きいカード画像を表示する
    /// </summary>
    public void AppearBigImage()
    {
        bigImagePanel.gameObject.SetActive(true);
        // Passes whatever sprite the character image holds now, which can still be the previous
        // card's art if the download is not done.
        bigImagePanel.Open(this.card, characterImage.sprite);
    }

}
