/*
 * Holds one scroll page's row of map buttons and animates the row as a unit with DOTween.
 * Initialize must run first, because it fetches the layout, RectTransform and CanvasGroup that
 * every other method uses. AnimatorInit then either shows the container at the origin or parks it
 * hidden to the right. FadeOutContainer fades the container, slides it to a given x and blocks
 * taps until the slide ends. FadeInContainer snaps the container back and starts each button's
 * staggered fade-in.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// WorldMapのボタンを保持するコンテナクラス
/// </summary>
/// <remarks>各スクロールに対して一つのコンテナ</remarks>
public class WorldMapButtonContainer : MonoBehaviour
{
    [Header("Animator変数")]
    public float ContainerFadeOutSpeed = 0.5f;   //コンテナのフェードとスライドの時間
    public float ButtonFadeInTime = 2f;   //ボタンのフェードインの時間
    public float ButtonFadeInterval = 1f;   //ボタンのフェードインの間隔
    public float ButtonUpY = 100f;  //ボタンが上に上がるY座標

    [System.NonSerialized]
    public int ContainerIdx;  //コンテナのIndex
    [System.NonSerialized]
    public bool isTapOk;  //ボタンを押せる状態かどうか
    [System.NonSerialized]
    public HorizontalLayoutGroup layout; //コンポーネントのLayoutGroup
    [System.NonSerialized]
    public List<WorldMapButton> Buttons = new List<WorldMapButton>();//ボタンのリスト
    private RectTransform rect; //コンポーネントのレクトトランスフォーム
    private CanvasGroup canvas; //コンポーネントのCanvasGroup
    private bool isAnimation;
    public bool IsAnimation
    {
        get
        {
            // Reads the first button, so Buttons must hold at least one entry; the result is true
            // only when neither this container nor that button is animating.
            bool isButtonAnim = Buttons[0].isAnimation;
            return (!isAnimation && !isButtonAnim);
        }
    }

    /// <summary>
    /// 初期化関数
    /// </summary>
    /// <param name="idx">コンテナの番号</param>
    public void Initialize(int idx)
    {
        layout = GetComponent<HorizontalLayoutGroup>();
        rect = GetComponent<RectTransform>();
        canvas = GetComponent<CanvasGroup>();
        Buttons = new List<WorldMapButton>();
        ContainerIdx = idx;   //コンテナのIndexを割り振る
        isTapOk = true;   //ボタンを押せるようにする
        layout.enabled = true;
    }

    /// <summary>
    /// Animator変数をずらす
    /// </summary>
    /// <remarks>左右に二つずつのコンテナがあるため、一つしか表示しないコンテナのアニメーション情報を初期化</remarks>
    public void AnimatorInit(int index)
    {
        // Turned off so the layout group stops setting the child buttons' positions; Initialize
        // turns it back on.
        layout.enabled = false;
        if (index == 0)
        {
            fadeInProcess(); //フェードインの処理
        }
        else
        {
            // Any index other than 0 starts invisible and one ContainerWidth (1280) to the right.
            canvas.alpha = 0f;
            rect.anchoredPosition = new Vector2(ContainerWidth, 0);
        }
    }


    /// <summary>
    /// ボタンコンテナを消去する
    /// </summary>
    /// <remarks>スクロールの終わりにオブジェクトを消去するので、子供情報も全消去する</remarks>
    public void ClearContainer()
    {
        for (int i = 0; i < Buttons.Count; i++)
        {
            Buttons[i].ClearButton();
        }
        Buttons.Clear();
    }

    /// <summary>
    /// ボタンコンテナを再生成する
    /// </summary>
    public void FadeInContainer()
    {
        fadeInProcess();
        for(int i = 0; i < Buttons.Count; i++)
        {
            // Staggered delays: with the default interval of 1, buttons 0, 1 and 2 start at 0.1,
            // 1.1 and 2.1 seconds.
            Buttons[i].FadeInButton(i * ButtonFadeInterval + 0.1f);
        }
    }

    public void FadeOutContainer(float posX)
    {
        // Taps stay blocked until moveFinish runs when the slide completes; the fade uses the same
        // duration.
        isTapOk = false;
        isAnimation = true;
        canvas.DOFade(0f, ContainerFadeOutSpeed);
        rect.DOAnchorPosX(posX, ContainerFadeOutSpeed).OnComplete(moveFinish);
    }

    /// <summary>
    /// フェードインの処理
    /// </summary>
    /// <remarks>コンテナに対してのフェードアニメーション</remarks>
    private void fadeInProcess()
    {
        // Stops any unfinished fade-out first, so its tweens do not keep changing alpha and
        // position after they are reset below.
        canvas.DOKill();
        rect.DOKill();
        isTapOk = true;
        canvas.alpha = 1;
        rect.anchoredPosition = Vector2.zero;
        isAnimation = false;
    }

    private void moveFinish()
    {
        isTapOk = true;
        isAnimation = false;
    }

    /// <summary>
    /// コンテナのサイズを得る
    /// </summary>
    private float ContainerWidth
    {
        get { return 1280; }
    }

    /// <summary>
    /// ボタン一つのアニメーションの初期化
    /// </summary>
    private void butonAnimInitialize()
    {
        for (int i = 0; i < Buttons.Count; i++)
        {
            // Resets each button's own animation state in list order.
            Buttons[i].AnimatorInit();
        }
    }
}
