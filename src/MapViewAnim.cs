/*
 * Moves the map's scroll content horizontally to preset x positions chosen by map phase, either at
 * once when the map is built or with a 3-second elastic tween after a clear. The ScrollRect stays
 * disabled while the content is placed or tweened and is re-enabled afterwards, so dragging cannot
 * fight the move.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapViewAnim : MonoBehaviour {

    public float[] MapViewPos;
    public GameObject ScrollDisplay;
    public ScrollRect scroll;
	public int DebugMove;

    float To;

    void Awake()
    {
        scroll.enabled = false;
    }

    #region オーバーライド関数
    public void SetScrollViewPos(int phase)
    {
        Debug.Log("Map:MapPhase: "+phase);
        // Phase is 1-based: phase 1 selects MapViewPos[0].
        To = MapViewPos[phase-1];

        ScrollDisplay.GetComponent<RectTransform>().anchoredPosition = new Vector2(To, 0);
        scroll.enabled = true;
    }

    /// <summary>
    /// クリアした時にマップの位置をずらす
    /// </summary>
    /// <param name="phase">Phase.</param>
    public void ChangeScrollViewAnim(int phase)
    {
        To = MapViewPos[phase - 1];
        scroll.enabled = false;

        ScrollDisplay.GetComponent<RectTransform>().DOAnchorPosX(To, 3).SetEase(Ease.OutElastic).OnComplete(AnimComplete);
    }
    /// <summary>
    /// デバッグ用
    /// </summary>
    public void __Debug()
    {
        scroll.enabled = false;
        To = MapViewPos[DebugMove];

		ScrollDisplay.GetComponent<RectTransform>().DOAnchorPosX(To, 3).SetEase(Ease.OutElastic).OnComplete(AnimComplete);
    }
    #endregion

    #region 内部関数
    void AnimComplete()
    {
        scroll.enabled = true;
    }
    #endregion
}
