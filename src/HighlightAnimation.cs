/*
 * Loops a UI slide: the element snaps to FirstPos, eases to EndPos over time seconds, pauses
 * interval seconds in a coroutine, then repeats forever.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class HighlightAnimation : MonoBehaviour
{
    public float time;
    public float interval;
    public Vector2 FirstPos;
    public Vector2 EndPos;

    WaitForSeconds wait;

    void Start()
    {
        HighLightAnimation();
        // The pause object is built once and reused; the first tween is started above it, and the
        // pause is only used when that tween completes.
        wait = new WaitForSeconds(interval);
    }

    void HighLightAnimation()
    {
        GetComponent<RectTransform>().anchoredPosition = FirstPos;
        GetComponent<RectTransform>()
            .DOAnchorPos(EndPos, time)
            .SetEase(Ease.InOutCubic)
            .OnComplete(Interval);
    }

    void Interval()
    {
        StartCoroutine(IntervalCo());
    }

    IEnumerator IntervalCo()
    {
        yield return wait;

        HighLightAnimation();
    }
}
