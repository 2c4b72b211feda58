/*
 * Confirms and runs one cache deletion chosen in CacheDeleteCtrl. Open records whether game data
 * or scenario data is the target. OnTapYes reads the "Android_cachePath" preference and starts the
 * matching coroutine. Each coroutine locks the OK and Cancel buttons, drives the CacheDelete
 * component and polls it every frame until it reports completion, then opens finishWindow. When
 * the "CacheDelete" flag set by CacheDeleteCtrl.Open is 1, OnTapYes also resets that flag and the
 * path preference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using LoadAsset;

public class CacheDeleteConfirmWindow : MonoBehaviour
{
    [SerializeField]
    private WindowAnimation window;
    [SerializeField]
    private WindowAnimation finishWindow;
    [SerializeField]
    private CacheDelete cacheDeleter;
    [SerializeField]
    private ButtonAnimation OK;
    [SerializeField]
    private ButtonAnimation Cancel;
    [SerializeField]
    private Image imageOK;
    [SerializeField]
    private Image imageCancel;

    [SerializeField]
    private GameObject nextCurtain;

    /// <summary>
    /// Deletion target stored by Open and read by OnTapYes; it is Game, the enum's first value, if
    /// OnTapYes runs before any Open.
    /// </summary>
    private Type type;

    void Awake()
    {
    }

    public void Open(Type type)
    {
        gameObject.SetActive(true);
        setInteractable(true);
        // setInteractable always activates the curtain, so it is hidden again here after the
        // buttons are re-enabled.
        nextCurtain.SetActive(false);
        window.Init();
        window.WindowOpenAnimation();
        this.type = type;
    }

    /// <summary>
    /// 削除確認ウィンドウを閉じます
    /// </summary>
    public void Close()
    {
        window.WindowCloseAnimation();
    }

    /// <summary>
    /// 削除を本当に行います
    /// </summary>
    public void OnTapYes()
    {
        //最終的なキャッシュフォルダ名
        bool temp = true;
        // temp stays true unless the stored path is exactly "Persisten"; "Temporary", "Non" or a
        // missing key (read back as an empty string) all keep the temporary cache.
        if (PlayerPrefs.GetString("Android_cachePath") == "Persisten")
        {
            temp = false;
        }
        else if (PlayerPrefs.GetString("Android_cachePath") == "Temporary")
        {
            temp = true;
        }

        switch (type)
        {
            case Type.Game:
                StartCoroutine(DeleteGameData(temp));
                break;
            case Type.Scenario:
                StartCoroutine(DeleteScenarioData());
                break;
        }

        // StartCoroutine runs a coroutine only up to its first yield, so this reset happens while
        // deletion is still in progress; temp has already been handed over by then.
        if (PlayerPrefs.GetInt("CacheDelete") == 1)
        {
            PlayerPrefs.SetString("Android_cachePath", "Non");
            PlayerPrefs.SetInt("CacheDelete", 0);
            PlayerPrefs.Save();
        }
    }

    public void StartCacheDelete(bool temp)
    {
        cacheDeleter.StartCacheDelete(temp);
    }

    public bool DeleteComp()
    {
        return cacheDeleter.DeleteComp;
    }

    /// <summary>
    /// 削除確認ウィンドウを閉じます
    /// </summary>
    public void OnTapNo()
    {
        window.WindowCloseAnimation();
    }

    /// <summary>
    /// ゲームデータの削除を行います
    /// </summary>
    /// <returns></returns>
    private IEnumerator DeleteGameData(bool temp)
    {
        // Passing false leaves the curtain shown and stops OK and Cancel from reacting while the
        // deletion runs.
        setInteractable(false);
        yield return StartCoroutine(cacheDeleter.OpenWindow());
        cacheDeleter.StartCacheDelete(temp);
        // Checked once per frame; the finish window opens only after CacheDelete reports the Cache
        // type fully deleted.
        while (!cacheDeleter.isDeletedCompletely(CacheDelete.Type.Cache))
        {
            Debug.Log("泊まったよ");
            yield return null;
        }
        Debug.Log("COMPLETE!");

        finishWindow.Init();
        finishWindow.WindowOpenAnimation();
    }

    /// <summary>
    /// シナリオデータの削除を行います
    /// </summary>
    /// <returns></returns>
    private IEnumerator DeleteScenarioData()
    {
        setInteractable(false);
        cacheDeleter.StartScenarioDelete();

        while (!cacheDeleter.isDeletedCompletely(CacheDelete.Type.Scenario))
        {
            yield return null;
        }

        Debug.Log("COMPLETE!");
        // Runs after the completion check, so both folders are recreated empty once the scenario
        // deletion has finished.
        System.IO.Directory.CreateDirectory(Application.temporaryCachePath + "/cache");
        System.IO.Directory.CreateDirectory(Application.temporaryCachePath + "/cachever");
        finishWindow.Init();
        finishWindow.WindowOpenAnimation();
    }

    /// <summary>
    /// Shows the curtain tinted half-transparent white whatever b is; b only switches whether OK
    /// and Cancel handle clicks.
    /// </summary>
    public void setInteractable(bool b)
    {
        nextCurtain.SetActive(true);
        nextCurtain.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        OK.EventOnClick = b;
        Cancel.EventOnClick = b;
    }

    /// <summary>
    /// 削除種別(ゲームデータ削除,シナリオデータ削除)
    /// </summary>
    public enum Type
    {
        Game,
        Scenario
    }
}
