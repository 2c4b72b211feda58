/*
 * Turns a horizontal drag over the world map into a page change between containers, using only the
 * x positions at press and release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ワールドマップのコンテナを左右スワイプで切り替える
/// </summary>
public class WorldMapSwipeCtrl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public WorldMapAnimator animator;
    public float SwipeLength = 100f;   //これより長く動かしたらページ送り

    private int displayIdx;            //表示中のコンテナ番号
    private float tapPoint;

    public void Initialize()
    {
        displayIdx = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        tapPoint = eventData.position.x;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        float sl = eventData.position.x - tapPoint;
        // For example, pressing at x 500 and releasing at 350 gives -150; with a SwipeLength of
        // 100 this moves to the next container.
        if (animator.IsAnimation || Mathf.Abs(sl) < SwipeLength) return;

        var containers = WorldMapManager.manager.Creator.ContainerObjs;
        // 左へ動かしたら次のコンテナ、右へ動かしたら前のコンテナ
        int next = sl < 0 ? displayIdx + 1 : displayIdx - 1;
        // There is no wrap-around: swiping past the first or the last container does nothing.
        if (next < 0 || next >= containers.Count) return;

        animator.FadeOutAnim(containers[displayIdx], sl < 0 ? -1280f : 1280f);
        animator.FadeInAnim(containers[next]);
        displayIdx = next;
    }
}
