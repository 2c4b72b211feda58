/*
 * Full-screen panel for a card's large image. Open shows the sprite and fades the CanvasGroup in,
 * Close fades it out, and CloseImmediately hides it at once. Each fade moves alpha by the frame
 * time over whiteDuration, then snaps to the end value and sets interaction and raycast blocking
 * to match. Closing never deactivates the GameObject; only alpha and input change.
 */
using UnityEngine;
using System.Collections;
using DataManager;
using torretroLib;
using multi;
using UnityEngine.UI;

/// <summary>
/// The CanvasGroup is fetched in Awake, so it must be on the same object.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class Gacha2BigImagePanel : MonoBehaviour {

	private Card card;

    /// <summary>
    /// Seconds for a full fade; at 0.3 and 60 fps each frame moves alpha by about 0.056, so a fade
    /// lasts about 18 frames.
    /// </summary>
    [SerializeField]
    private float whiteDuration = 0.3f;

    /// <summary>
    /// キャンバスグループ
    /// </summary>
    private CanvasGroup canvasGroup;

    /// <summary>
    /// カードの白い幕
    /// </summary>
    [SerializeField]
    private Image curtain;

    /// <summary>
    /// カードの画像
    /// </summary>
    [SerializeField]
    private Image bigImage;


    /// <summary>
    /// 自身のコンポーネントを初期化する
    /// </summary>
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// 指定した大きいカード画像を表示する
    /// </summary>
    /// <param name="bigCardSprite"></param>
    public void Open(Card card, Sprite bigCardSprite)
    {
        // 有効化する
        gameObject.SetActive(true);
		this.card = card;
        bigImage.sprite = bigCardSprite;
        StartCoroutine(increaseAlpha());
    }

    /// <summary>
    /// 現在大きく表示しているカード画像を非表示にする
    /// </summary>
    public void Close()
    {
        StartCoroutine(Back());
    }

    public void CloseImmediately()
    {
        deactivateDetail();
    }

    private IEnumerator Back()
    {
        yield return StartCoroutine(decreaseAlpha());
    }
    /////////画面が明るくなる・暗くなる表現///////////
    //パネルのアルファ値を増やす
    private IEnumerator increaseAlpha()
    {
        // Input is left as it was during the fade and is enabled only once alpha reaches 1.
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

    //パネルのアルファ値を減らす
    private IEnumerator decreaseAlpha()
    {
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
    /// カード画像のセット
    /// </summary>
    /// <param name="cardl">カード名</param>
	private IEnumerator getSprite(string cardl)
	{
		// Reads an asset bundle named cardl from the cache folder, takes the sprite "cardl.png"
		// from it, and unloads the bundle with false so the loaded sprite stays usable.
		using(WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + cardl))
		{
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if(bundle != null)
			{
				bigImage.sprite = bundle.LoadAsset<Sprite>(cardl + ".png");
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("Gacha2BigImangePanel: ");
				print("Fail to Load: " + cardl);
			}
		}
	}
}
