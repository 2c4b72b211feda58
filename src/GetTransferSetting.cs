/*
 * Runs the account-transfer window. It opens and closes the panel through WindowAnimation and
 * checks that both text fields are filled. It then posts the transfer ID and password as JSON,
 * with a device id from didGet, to "transferAPI". On success it stores that id, clears the name
 * fields and several PlayerPrefs keys, resets stage and map data, and starts the login on the main
 * camera's TitleManager. isTap blocks repeat taps while a request is pending.
 */
using DG.Tweening;
using Title;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class GetTransferSetting : MonoBehaviour {
    [SerializeField]
    public WindowAnimation TransferWin;

    [SerializeField]
    public Text ID;

    [SerializeField]
    public Text Pswd;

    [SerializeField]
    public Text Warning;

    [SerializeField]
    public FirstLoginProcess didGet;

    /// <summary>
    /// The id is captured when the request is built, so onFinish saves the same id that was sent.
    /// </summary>
    private string newDID;

    /// <summary>
    /// Set when a request starts, and cleared after both a failed and a successful response.
    /// </summary>
    private bool isTap = false;

    void Awake() {
        Warning.gameObject.SetActive(false);
    }

    public void OpenTransferSetWin() {
        gameObject.SetActive(true);
        TransferWin.Init();
        TransferWin.WindowOpenAnimation();
    }

    public void CloseTransferSetWin() {
        ID.text = string.Empty;
        Pswd.text = string.Empty;
        TransferWin.WindowCloseAnimation();
    }

    public void GetTransferSetAPI() {
        if(ID.text == string.Empty || Pswd.text == string.Empty) {
            Warning.gameObject.SetActive(true);
            return;
        }

        // This check comes after the empty-field check, so empty input still shows the warning
        // while a request is pending.
        if(isTap) {
            return;
        }

        isTap = true;

        LitJson.JsonData jdata = new LitJson.JsonData();
        jdata["transferId"] = ID.text;
        jdata["password"]   = Pswd.text;

        newDID = didGet.GetDID();

        WWWForm form = new WWWForm();

        form.AddField("did", newDID);
        form.AddField("params", jdata.ToJson());

        StartCoroutine(NetworkManager.Post(onFinish, form, "transferAPI", 0));
    }

    void onFinish(SimpleJSON.JSONNode data) {
        // On a failed check the flag is released so the user can tap again.
        if(!multi.SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Title, string.Empty, string.Empty)) {
            isTap = false;
            return;
        }

        multi.SceneDataManager.Instance.SaveDID(newDID);
        multi.SceneDataManager.Instance.TutorialFinish();
        Debug.Log("Transfer ok");
        multi.SceneDataManager.Instance.PlayerData.Did          = newDID;
        multi.SceneDataManager.Instance.PlayerData.FirstName    = string.Empty;
        multi.SceneDataManager.Instance.PlayerData.LastName     = string.Empty;
        PlayerPrefs.DeleteKey("first");
        PlayerPrefs.DeleteKey("last");
        PlayerPrefs.DeleteKey("nick");
        PlayerPrefs.DeleteKey("uid");
        multi.SceneDataManager.Instance.StageData.stageID       = 0;
        multi.SceneDataManager.Instance.SaveMapData(1, 0);
        multi.SceneDataManager.Instance.SaveMapData(10, 0);
        PlayerPrefs.SetInt("isutageloadend", 1);
        multi.SceneDataManager.Instance.PlayerData.isUtageLoadEnd = 1;

        // Runs after the new id and player data are written and the old keys deleted.
        Camera.main.GetComponent<TitleManager>().LoginProcess();

        CloseTransferSetWin();
        isTap = false;
    }
}
