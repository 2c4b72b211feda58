/*
 * Entry window for cache deletion. Open sets the "CacheDelete" preference to 1, which
 * CacheDeleteConfirmWindow.OnTapYes later reads and resets, and Close sets it back to 0. The two
 * tap handlers open the shared confirm window with the chosen deletion type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using multi;

public class CacheDeleteCtrl : MonoBehaviour
{
    [SerializeField]
    private WindowAnimation window;
    [SerializeField]
    private CacheDeleteConfirmWindow confirm;

    void Awake()
    {
    }

    /// <summary>
    /// キャッシュ削除ウィンドウを開く
    /// </summary>
    public void Open()
    {
        PlayerPrefs.SetInt("CacheDelete", 1);
        PlayerPrefs.Save();
        this.gameObject.SetActive(true);
        // The confirm window starts hidden each time; it reactivates itself in its own Open.
        confirm.gameObject.SetActive(false);
        window.Init();
        window.WindowOpenAnimation();
    }

    /// <summary>
    /// キャッシュ削除ウィンドウを閉じます
    /// </summary>
    public void Close()
    {
        PlayerPrefs.SetInt("CacheDelete", 0);
        PlayerPrefs.Save();
        window.WindowCloseAnimation();
    }

    /// <summary>
    /// ゲームデータ削除確認ウィンドウを開く
    /// </summary>
    public void OnTapGame()
    {
        confirm.Open(CacheDeleteConfirmWindow.Type.Game);
    }

    /// <summary>
    /// シナリオデータ削除確認ウィンドウを開く
    /// </summary>
    public void OnTapScenario()
    {
        confirm.Open(CacheDeleteConfirmWindow.Type.Scenario);
    }
}
