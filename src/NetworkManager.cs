/*
 * Posts forms to API endpoints built from the game data's base URL, parses each reply as JSON and
 * passes it to a callback, while a per-frame stream shows or hides a loading overlay as the shared
 * wait flag changes. Post records a failing request's callback and form under its API name in a
 * static table and reports network errors. A later success for that name drops its entry, and if
 * it was the last one, closes the error window and empties the table. HeartPost neither sets the
 * flag nor touches the table.
 */
using torretroLib;
using multi;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Holds the callback and form of a failed Post, stored in APIBackUp under the API name.
    /// </summary>
    public class APIBackupClass
    {
        public UnityAction<JSONNode> callback;
        public WWWForm form;

        public APIBackupClass(UnityAction<JSONNode> c, WWWForm f)
        {
            callback = c;
            form = f;
        }
    }

    public class APIErrorClass
    {
        public Action<string> callback;
        public WWWForm form;

        public APIErrorClass(Action<string> c, WWWForm f)
        {
            callback = c;
            form = f;
        }
    }

    /// <summary>
    /// Static, so shared by every caller; holds at most one entry per API name, and the first
    /// failure's callback and form stay when the same name fails again.
    /// </summary>
    public static Dictionary<string, APIBackupClass> APIBackUp = new Dictionary<string, APIBackupClass>();
    /// <summary>
    /// Seconds the flag must stay unchanged before the overlay follows it, so a request that ends
    /// within 0.05 s never shows the overlay.
    /// </summary>
    private const double waitThrethold = 0.05;
    public static int uid;
    public static bool isWaitAPI;

    private void Start()
    {
        Debug.Log("<color=\"blue\">NetWorkManager Started</color>");
        isWaitAPI = false;
        this.UpdateAsObservable().Select(_ => isWaitAPI)
            .DistinctUntilChanged().Throttle(System.TimeSpan.FromSeconds(waitThrethold))
            .Subscribe(_ =>
                {
                    // Reads the flag's current value, which after the throttle matches the last
                    // change.
                    if (isWaitAPI) { SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingAppear(); }
                    else { SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingHide(); }
                });
    }

    public static IEnumerator HeartPost(UnityAction<JSONNode> callback, WWWForm form, string APIName, int drop = 1)
    {
        Debug.Log("<color=\"red\">"+APIName+"</color>");
        WWW www = new WWW(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.APIURL + APIName, form);
        while (!www.isDone)
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(string.Format("Heart Fail Whale!\n{0}", www.error)); // データベースに接続失敗
            // Callers receive null on a network failure and must handle it.
            callback(null);
            yield break;
        }
        var jsonData = JSONNode.Parse(www.text);
        www.Dispose();
        callback(jsonData);
    }

    public static IEnumerator Post(UnityAction<JSONNode> callback, WWWForm form, string APIName, int drop = 1)
    {
        Debug.Log("<color=\"red\">" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.APIURL + APIName + "</color>");
        WWW www = new WWW(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.APIURL + APIName, form);
        isWaitAPI = true;
        while (!www.isDone)
        {
            yield return null;
        }
        isWaitAPI = false;
        if (!string.IsNullOrEmpty(www.error))
        {
            if (!APIBackUp.ContainsKey(APIName)) {
                APIBackUp.Add(APIName,new APIBackupClass(callback,form));
                }
            // On this path the callback is never invoked.
            SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.NetWorkErrorCheck(www.error); // データベースに接続失敗
            Debug.LogError(string.Format("Fail Whale!\n{0}", www.error));
            yield break;
        }

        var jsonData = JSONNode.Parse(www.text);
        // An unparseable reply is backed up like a failure, and the callback receives null.
        if (jsonData == null)
        {
            if (!APIBackUp.ContainsKey(APIName)) {
                APIBackUp.Add(APIName,new APIBackupClass(callback,form));
            }
            www.Dispose();
            callback(jsonData);
            yield break;
        }
        
        int status = jsonData["status"].AsInt;
        // An error status still reaches the callback, and the request is also recorded in the
        // backup table.
        if (IsAPIError(status))
        {
            if (!APIBackUp.ContainsKey(APIName)) {
                APIBackUp.Add(APIName,new APIBackupClass(callback,form));
            }
            www.Dispose();
            callback(jsonData);
            yield break;
        }
        www.Dispose();
        callback(jsonData);
        // With entries for A and B, a success for B removes only B; a later success for A finds
        // the count at 1, closes the error window and clears the table.
        if (APIBackUp.ContainsKey(APIName)) { 
            if(APIBackUp.Count == 1) {
                SingletonMonoBehaviour<SceneDataManager>.Instance.ErrorWindow.SetErrorWindowFalse();
                APIBackUp.Clear();
            } else { 
                APIBackUp.Remove(APIName);
            }}
    }

    /// <summary>
    /// Each listed status, including 0, counts as success; any other value, such as 30003, is an
    /// error.
    /// </summary>
    private static bool IsAPIError(int status)
    {
        switch (status)
        {
            // 処理成功（通信パスは同じだがステータスは違うというパターン）
            case 30000:
            case 30001:
            case 30002:
            case 30004:
            case 60001:
            case 60002:
            case 60004:
            case 20000:
            case 20001:
            case 20002:
            case 50001:
            case 50003:
            case 0:
            case 40001:
            case 99999:
                return false;
            default: // 失敗
                return true;
        }
    }
}
