/*
 * Download splash scene. It resets two preferences and waits for the scene load to finish. It then
 * loads the asset manifest through DLManager, asks the server for the maintenance flag and moves
 * to the tutorial only when that flag is 0.
 */
using torretroLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using LoadAsset;
using DG.Tweening;

namespace multi
{
    public class DLSplash : MonoBehaviour
    {
        [SerializeField]
        private CacheSelectionController cacheselect;

        private int maniteFlag;

        private void Start()
        {
            // Resets the cache path to "Non", which CacheDeleteConfirmWindow treats as the
            // temporary cache like any value other than "Persisten".
            PlayerPrefs.SetString("Android_cachePath", "Non");
            PlayerPrefs.Save();

            PlayerPrefs.SetString("change_per", "true");
            PlayerPrefs.Save();

            // FinishLoadSplash is handed to SceneLoadManager as the callback that starts
            // callScene.
            SingletonMonoBehaviour<SceneLoadManager>.Instance.StartLoadScene(FinishLoadSplash);
            SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene(false);
        }

        private IEnumerator checkMaintenance()
        {
            WWWForm form = new WWWForm();
            LitJson.JsonData jsonParams = new LitJson.JsonData();
            // The maintenance request carries an empty uid and params of {"":""}.
            jsonParams[string.Empty] = string.Empty;
            form.AddField("uid", string.Empty);
            form.AddField("params", jsonParams.ToJson());

            yield return StartCoroutine(NetworkManager.Post(OnFinish, form, "maintenanceAPI", 0));
        }

        public void OnFinish(SimpleJSON.JSONNode data)
        {
            // Stores manite_flag from the reply; callScene reads it after checkMaintenance
            // returns.
            maniteFlag = data["manite_flag"].AsInt;
        }

        private void FinishLoadSplash()
        {
            StartCoroutine(callScene());
        }

        private IEnumerator callScene()
        {
            yield return StartCoroutine(SingletonMonoBehaviour<DLManager>.Instance.LoadManifest());
            yield return StartCoroutine(checkMaintenance());            

            // maniteFlag starts at 0, so the tutorial loads unless OnFinish stored a non-zero
            // value; otherwise the coroutine ends and the scene stays as it is.
            if (maniteFlag != 0) yield break;

            SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadTutorial();
        }
    }
}
