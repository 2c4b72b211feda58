/*
 * Drives the loading screen's progress gauge. Awake resets the gauge, sets a 60 fps target and
 * publishes itself as loadMana for LoadCanvasCtrl. dLChecker polls DLManager until the download is
 * finished, showing successful-download count over total. It then shows 100%, calls
 * GCUpdate.StopGC and CallGC, and loads either the prologue for a player whose isTutorial is 0 or
 * the home scene.
 */
using System;
using LoadAsset;
using multi;
using System.Collections;
using torretroLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ロード画面全般を管理するスクリプト
/// </summary>
public class LoadSceneManager : MonoBehaviour
{
    public Image loadgage;
    public Text loadprogress;
    /// <summary>
    /// Static handle assigned in Awake; LoadCanvasCtrl.Start reads it to start dLChecker and
    /// startDownLoad.
    /// </summary>
    public static LoadSceneManager loadMana;

    /// <summary>
    /// ゲージの途切れ具合
    /// </summary>
    private int counterNumAtOnce = 10;

    private void Awake()
    {
        loadgage.fillAmount = 0f;
        loadprogress.text = "0%";
        // targetFrameRate is only honoured when vSyncCount is 0.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        loadMana = this;
    }

    //容量オーバー
    private IEnumerator checkStorage()
    {
        bool isOpenWindow = false;

        // Polls every 3 seconds and ends once free storage is at or below the download size,
        // logging once.
        while (!isOpenWindow)
        {
            Debug.Log("StorageMB : " + Storage.StorageMB);
            
            if (Storage.StorageMB <= BundleFileManager.Instance.DLMB)
            { 
                if (!isOpenWindow)
                {
                    isOpenWindow = true;
                    Debug.Log("容量オーバー");
                }
            }
            yield return new WaitForSeconds(3f);
        }
    }

    public IEnumerator startDownLoad()
    {
        yield return DLManager.Instance.StartDownLoad();
    }

    public IEnumerator dLChecker()
    {
        int count = 0;
        Debug.Log("DL総数 : " + DLManager.DLMaxCount);

        while (!DLManager.isDLFinish)
        {
            //ゲージの配分
            if (count % counterNumAtOnce == 0)
            {
                loadGaugeProcess(true);
                count = 0;
                yield return 0;
            }
            //1フレーム待ち
            yield return null;
            count++;
        }
        Debug.LogError("DLCHECKER");
        loadGaugeProcess(false);
        release();
        changeScene();
        yield break;
    }

    /// <summary>
    /// ゲージのロード
    /// </summary>
    private void loadGaugeProcess(bool dling)
    {
        float num = 0f;
        int dLMaxCount = DLManager.DLMaxCount;
        if (dling)
        {
            // 37 of 120 gives 0.3083, a fill of 0.3083 and the text "30.8%". A total of 0 makes
            // the float division produce NaN or infinity rather than throw.
            num = (float) DLManager.Instance.SucessDLCount / (float) dLMaxCount;
            loadgage.fillAmount = num;
            float d = num * 100f;
            double val = Math.Round(d, 1, MidpointRounding.AwayFromZero);
            loadprogress.text = val + "%";
        }
        else
        {
            Debug.Log("DLManager.Instance.SucessDLCount : " + DLManager.Instance.SucessDLCount);
            loadgage.fillAmount = 1f;
            loadprogress.text = "100%";
            Debug.Log("DL総数 : " + dLMaxCount);
            Debug.Log("成功数 : " + DLManager.Instance.SucessDLCount);
        }
    }

    /// <summary>
    /// ゲージ読み込み終了後の出力処理
    /// </summary>
    private void release()
    {
        Debug.Log("終わり");
        GCUpdate.StopGC();
        GCUpdate.CallGC();
    }

    /// <summary>
    /// シーンの遷移
    /// </summary>
    private void changeScene()
    {
        // isTutorial 0 sends the player to the prologue with tutorialProgress 4 and CurScene
        // reset; any other value loads Home.
        if (SceneDataManager.Instance.PlayerData.isTutorial == 0)
        {
            SceneLoadManager.Instance.tutorialProgress = 4;
            SceneLoadManager.Instance.CurScene = SceneState.None;
            SceneManager.LoadScene("PrologueDialogue");
        }
        else
        {
            SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
        }
    }
}
