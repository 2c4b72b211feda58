/*
 * Runs a looping carousel of event banners that advances on a timer and follows horizontal drags.
 * isSwipe acts as a lock: it is set during the first fade-in and during every slide, and only
 * swipeFinish clears it. tapPoint holds -50000 whenever no touch is in progress. Input must arrive
 * as SwipeStart, then OnDrag, then SwipeFinish. SwipeFinish then changes the banner, snaps it
 * back, or opens the map for the tapped banner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using UniRx;
using DG.Tweening;

public class WorldMapEventBannerCtrl : MonoBehaviour
{
    [Header("バナー関連の変数")]
    public double TimeInterval = 5d;
    public float BannerSpeed = 1;

    private List<RectTransform> banners;
    private CanvasGroup canvas;
    private Color pressedColor = Color.grey;
    private Color normalColor = Color.white;

    private float bannerWidth = 0;
    private int displayIdx;
    /// <summary>
    /// Neighbour indexes wrap around: with 3 banners and displayIdx 0, leftIdx is 2 and rightIdx
    /// below gives 1.
    /// </summary>
    private int leftIdx
    {
        get
        {
            int ret = displayIdx - 1;
            if (ret < 0)
            {
                ret = banners.Count - 1;
            }
            return ret;
        }
    }
    private int rightIdx
    {
        get
        {
            int ret = displayIdx + 1;
            if (ret >= banners.Count)
            {
                ret = 0;
            }
            return ret;
        }
    }
    private bool isSwipe;
    /// <summary> タップした瞬間の場所 </summary>
    private float tapPoint = -50000f;
    private float swipeLength;
    private AudioPlayer audioPlayer;
    private bool isLoadOne;

    public void Initialize()
    {
        isSwipe = true;
        audioPlayer = GetComponent<AudioPlayer>();
        // With no child objects it returns before canvas and banners are set.
        if (transform.childCount == 0)
        {
            return;
        }
        
        canvas = GetComponent<CanvasGroup>();
        canvas.alpha = 0f;
        gameObject.SetActive(true);
        banners = new List<RectTransform>();
        banners = WorldMapManager.manager.Creator.BannerObjs;
        // A lone banner only fades in: no timer starts and bannerWidth stays 0, but a tap can
        // still open its map through SwipeFinish.
        if(banners.Count == 1)
        {
            canvas.DOFade(1f, 1f);
            isLoadOne = true;
            isSwipe = false;
            return;
        }

        displayIdx = 0;
        bannerWidth = GetComponent<RectTransform>().sizeDelta.x;
        for (int i = 0; i < banners.Count; i++)
        {
            if (i == 0) banners[i].anchoredPosition = Vector2.zero;
            else banners[i].anchoredPosition = new Vector2(bannerWidth, 0f);
        }
        // isSwipe stays true until this fade completes, so no drag or auto-advance happens during
        // it.
        canvas.DOFade(1f, 1f).OnComplete(swipeFinish);
        Observable.Interval(System.TimeSpan.FromSeconds(TimeInterval)).Subscribe(_ =>
        {
            // Advances only when no slide is running and no finger is down; the subscription is
            // tied to this component's lifetime.
            if (!isSwipe && tapPoint == -50000f) changeBanner();
        }).AddTo(this);
    }

    public void ClearEventBannerCtrl()
    {
        if (banners != null) banners.Clear();
    }

    public void SwipeStart()
    {
        if (isSwipe) return;
        // Kills the previous colour tween so a running return to white cannot override the grey
        // tint.
        banners[displayIdx].GetComponent<Image>().DOKill();
        banners[displayIdx].GetComponent<Image>().DOColor(pressedColor, 0.2f);
        tapPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
    }

    public void OnDrag()
    {
        if (isSwipe) return;
        if (tapPoint == -50000f) return;    //SwipeFinish()が不定で呼ばれてタップポイントがリセットされた可能性
        float tmpPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
        float sl = tmpPoint - tapPoint;
        swipeLength = sl;
        // For a lone banner the distance is kept only for tap detection, and nothing moves.
        if (isLoadOne) return;
        // A drag past 30 world units ends the swipe at once, as if the finger were released.
        if(Mathf.Abs(sl) > 30f)
        {
            SwipeFinish();
            return;
        }
        banners[displayIdx].transform.localPosition = new Vector3(sl, 0f);
        if (swipeLength == 0f) return;
        float prePos = banners[displayIdx].anchoredPosition.x;
        // Dragging right brings in the left neighbour, placed one bannerWidth left of the
        // displayed banner; dragging left brings in the right neighbour on the other side.
        if (swipeLength > 0f)
        {
            banners[leftIdx].transform.localPosition = new Vector3(prePos - bannerWidth, 0);
        }
        else
        {
            banners[rightIdx].transform.localPosition = new Vector3(prePos + bannerWidth, 0);
        }
    }

    public void SwipeFinish()
    {
        if (isSwipe) return;
        if (tapPoint == -50000f) return;
        isSwipe = true;
        banners[displayIdx].GetComponent<Image>().DOColor(normalColor, 0.2f);
        // Released distance picks the outcome: 12 changes the banner, 5 snaps it back, and 1.5
        // counts as a tap.
        if (Mathf.Abs(swipeLength) > 10f)
        {
            if(isLoadOne)
            {
                swipeFinish();
                return;
            }
            if (swipeLength > 0f)
            {
                toRightSwipe();
            }
            else
            {
                toLeftSwipe();
            }
        }
        //タップしたと判定
        else if(Mathf.Abs(swipeLength) < 2f)
        {
            Debug.Log(Mathf.Abs(swipeLength));
            audioPlayer.AudioPlay(AudioPlayer.SoundType.tap);
            WorldMapCreator.WorldMap wMap = WorldMapManager.manager.Creator.World;
            // displayIdx indexes MapDatas directly, so banner i opens the map described by
            // MapDatas[i].
            WorldMapManager.manager.GoMapScene(wMap.MapDatas[displayIdx].map_id, wMap.MapDatas[displayIdx].update_json);
        }
        else
        {
            if (isLoadOne)
            {
                swipeFinish();
                return;
            }
            // Snap back: the displayed banner returns to 0, and the neighbour that was dragged in
            // returns to its parked side.
            banners[displayIdx].DOAnchorPosX(0f, BannerSpeed).OnComplete(swipeFinish);
            if (swipeLength > 0f)
            {
                banners[leftIdx].DOAnchorPosX(-bannerWidth, BannerSpeed);
            }
            else
            {
                banners[rightIdx].DOAnchorPosX(bannerWidth, BannerSpeed);
            }
        }

        swipeLength = 0f;
        tapPoint = -50000f;
    }

    /// <summary>
    /// 右から表示されてくるバナーに表示を変えていく
    /// </summary>
    private void changeBanner()
    {
        isSwipe = true;
        RectTransform bannerObj = banners[displayIdx];
        bannerObj.DOAnchorPosX(-bannerWidth, BannerSpeed);
        banners[rightIdx].DOAnchorPosX(0f, BannerSpeed).OnComplete(swipeFinish);
        // Set after the tweens start, because rightIdx is computed from the old displayIdx;
        // swipeFinish then parks the neighbours of the new banner.
        displayIdx = rightIdx;
    }

    private void toLeftSwipe()
    {
        banners[displayIdx].DOAnchorPosX(-bannerWidth, BannerSpeed);
        banners[rightIdx].DOAnchorPosX(0f, BannerSpeed).OnComplete(swipeFinish);
        displayIdx = rightIdx;
    }

    private void toRightSwipe()
    {
        banners[displayIdx].DOAnchorPosX(bannerWidth, BannerSpeed);
        banners[leftIdx].DOAnchorPosX(0f, BannerSpeed).OnComplete(swipeFinish);
        displayIdx = leftIdx;
    }

    /// <summary>
    /// スワイプの終わり
    /// </summary>
    private void swipeFinish()
    {
        // Unlocks input and parks the neighbours at plus and minus bannerWidth. With 2 banners
        // both indexes name the same banner, so it ends at +bannerWidth. With 1 banner,
        // bannerWidth is 0, so it stays at x 0.
        isSwipe = false;
        banners[leftIdx].anchoredPosition = new Vector2(-bannerWidth, 0f);
        banners[rightIdx].anchoredPosition = new Vector2(bannerWidth, 0f);
        swipeLength = 0f;
        tapPoint = -50000f;
    }
}
