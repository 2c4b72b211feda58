using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using SimpleJSON;
using multi;

namespace Title
{
    /// <summary>
    /// Title scene driver, on the main camera. Tap to Start sends a new player through
    /// FirstLoginProcess and logs a saved player in; the party list is loaded before leaving.
    /// </summary>
    public class TitleManager : MonoBehaviour
    {
        /// <summary>
        /// PrologueManager sets this when the start-up download already runs in the background,
        /// so the DownLoad scene does not start it a second time.
        /// </summary>
        public static bool NotUsuallogin;

        public Button TapToStartButton;

        public FirstLoginProcess firstLogin;

        // finishFirstLoginSet moves on by the tutorial, so partyLoadFinish only stores the party.
        private bool isFirstLogin;

        private void Start()
        {
            TapToStartButton.onClick.AddListener(TapToStart);
            SceneLoadManager.Instance.FinishLoadScene(false);
        }

        /// <summary>
        /// uidが無ければ初回ログイン、あればログイン
        /// </summary>
        public void TapToStart()
        {
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("uid", string.Empty)))
            {
                firstLogin.Process();
                return;
            }
            LoginProcess();
        }

        /// <summary>
        /// 保存済みのuid(引き継ぎ後はDID)でログインする
        /// </summary>
        public void LoginProcess()
        {
            TapToStartButton.interactable = false;
            StartCoroutine(login());
        }

        /// <summary>
        /// マニフェスト(APIのアドレス)を読んでからログインする(DLSplash.callSceneと同じ順)
        /// </summary>
        private IEnumerator login()
        {
            yield return StartCoroutine(DLManager.Instance.LoadManifest());

            // The uid key is read from PlayerPrefs: a transfer deletes it, so the login then goes
            // by the new DID.
            JsonData jsonParams = new JsonData();
            jsonParams[string.Empty] = string.Empty;
            WWWForm form = new WWWForm();
            form.AddField("uid", PlayerPrefs.GetString("uid", string.Empty));
            form.AddField("did", SceneDataManager.Instance.PlayerData.Did);
            form.AddField("params", jsonParams.ToJson());
            StartCoroutine(NetworkManager.Post(loginFinish, form, "loginAPI", 0));
        }

        private void loginFinish(JSONNode data)
        {
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Title, string.Empty, "loginAPI"))
            {
                TapToStartButton.interactable = true;
                return;
            }
            SceneDataManager.Instance.SaveUID((string)data["uid"]);
            SceneDataManager.Instance.PlayerData.Init(data["player"]);

            WWWForm form = new WWWForm();
            form.AddField("uid", (string)data["uid"]);
            form.AddField("params", JsonMapper.ToJson(new System.Collections.Generic.List<string>()));
            StartCoroutine(NetworkManager.Post(partyLoadFinish, form, "partyListAPI", 0));
        }

        /// <summary>
        /// パーティー情報を保存して次のシーンへ(チュートリアル中はダウンロードから続ける)
        /// </summary>
        public void partyLoadFinish(JSONNode data)
        {
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Title, string.Empty, "partyListAPI"))
            {
                return;
            }
            SceneDataManager.Instance.PartyData.Init(data["party"]);
            SceneDataManager.Instance.CardData.Init(data["cardList"]);
            if (isFirstLogin)
            {
                return;
            }
            StartCoroutine(prepareDownLoad());
        }

        /// <summary>
        /// 通常ログイン(マニフェストはログイン前に読んである):ファイル表と保管リストを用意してからダウンロードへ(チュートリアル中はその続きから)
        /// </summary>
        private IEnumerator prepareDownLoad()
        {
            yield return StartCoroutine(DLManager.Instance.StartDLProcess());
            StockDataTable stockFileList = new StockDataTable();
            yield return StartCoroutine(stockFileList.Load(this));
            FileMoveWatcher.SetStockProcess(stockFileList.All.ConvertAll(st => st.StockCount).ToArray());
            FileMoveWatcher.Init(NotUsuallogin);
            if (SceneDataManager.Instance.PlayerData.isTutorial == 0)
            {
                SceneLoadManager.Instance.tutorialProgress = 3;
                SceneLoadManager.Instance.LoadTutorial();
            }
            else
            {
                SceneLoadManager.Instance.LoadNextScene(SceneState.Load);
            }
        }

        /// <summary>
        /// 初回ログイン完了:チュートリアルのダウンロードへ
        /// </summary>
        public void finishFirstLoginSet()
        {
            isFirstLogin = true;
            FileMoveWatcher.Init(NotUsuallogin);
            SceneLoadManager.Instance.tutorialProgress = 3;
            SceneLoadManager.Instance.LoadTutorial();
        }
    }
}
