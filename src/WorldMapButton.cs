/*
 * One map button on the world map. InitButton binds it to its map data and container, loads its
 * image by map type and wires the tap. A tap reaches WorldMapManager only when the container
 * allows taps, no fade-in is running and the map is open. The container supplies the rise distance
 * and the fade time for the entrance animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ワールドマップのマップボタン一つ
/// </summary>
public class WorldMapButton : MonoBehaviour
{
    public Image ButtonImage;
    public GameObject NewIcon;  //is_new == 1 の時に表示
    public GameObject LockIcon; //is_open == 0 のマップは押しても何もしない

    [System.NonSerialized]
    public bool isAnimation;    //フェードイン中かどうか

    private WorldMapData data;
    private WorldMapButtonContainer container;
    private CanvasGroup canvas;
    private RectTransform rect;

    /// <summary>
    /// ボタンの初期化
    /// </summary>
    public void InitButton(WorldMapData mapData, WorldMapButtonContainer parent)
    {
        data = mapData;
        container = parent;
        canvas = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
        isAnimation = false;
        gameObject.name = "WorldMapButton_" + data.map_id;

        AssetBundleRx.LoadBundleSprite(MapUtil.WORLDBUTTON_IMG + data.map_type, sprite => ButtonImage.sprite = sprite);
        NewIcon.SetActive(data.is_new == 1);
        LockIcon.SetActive(data.is_open == 0);
        // AddListener adds rather than replaces, so calling InitButton twice without ClearButton
        // runs OnTap twice per click.
        GetComponent<Button>().onClick.AddListener(OnTap);
    }

    public void OnTap()
    {
        if (!container.isTapOk || isAnimation || data.is_open == 0) return;
        GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.tap);
        WorldMapManager.manager.GoMapScene(data.map_id, data.update_json);
    }

    /// <summary>
    /// 非表示にして、上がる前の位置に置く
    /// </summary>
    public void AnimatorInit()
    {
        canvas.DOKill();
        rect.DOKill();
        canvas.alpha = 0f;
        // Only y is reset and x keeps its layout position; for example, a ButtonUpY of 50 puts the
        // button at y -50 before it rises to 0.
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -container.ButtonUpY);
        isAnimation = false;
    }

    /// <summary>
    /// delay秒後に下からフェードイン。終わるまでisAnimationはtrue
    /// </summary>
    public void FadeInButton(float delay)
    {
        AnimatorInit();
        isAnimation = true;
        canvas.DOFade(1f, container.ButtonFadeInTime).SetDelay(delay);
        // isAnimation clears only when the move ends; the fade uses the same delay and duration.
        rect.DOAnchorPosY(0f, container.ButtonFadeInTime).SetDelay(delay).SetEase(Ease.OutQuart).OnComplete(() => isAnimation = false);
    }

    public void ClearButton()
    {
        canvas.DOKill();
        rect.DOKill();
        ButtonImage.sprite = null;
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
