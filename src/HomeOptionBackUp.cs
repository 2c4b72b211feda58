/*
 * Handles the data-transfer ID setting in the home options. The user enters an ID and password,
 * CheckforTransferIDs validates them and posts them to the server, and OnFinish shows the success
 * or failure popup. After a success, BackUpOKSetUp locks the fields on the saved values and sets
 * isBackUp. That flag stops OnEnable from clearing the fields the next time the panel opens.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using torretroLib;
using multi;
using LitJson;
using SimpleJSON;

/// <summary>
/// ホーム内用：HomeOption引き継ぎ
/// </summary>
public class HomeOptionBackUp : MonoBehaviour
{
	public InputField IDinput;
	public InputField Pswdinput;
	public GameObject Warning;
	public Sprite BackUpOK;
	public Color BackUpOkColor;

	[Header("ウインドウオブジェクト")]
	public GameObject SccessWin;
	public GameObject FailedWin;
	public GameObject BackUpButton;
	public GameObject OptOKButton;
	public GameObject CacelButton;
	public GameObject BackUpOKButton;

	bool isBackUp;

	/// <summary>
	/// 有効化時の処理
	/// </summary>
	void OnEnable()
	{
		if (!isBackUp)
		{
			ResetTexts();
		}
		Warning.SetActive(false);
		SccessWin.SetActive(false);
		FailedWin.SetActive(false);
	}

	/// <summary>
	/// オブジェクト処理
	/// </summary>
	/// <param name="Id"></param>
	/// <param name="Pass"></param>
	public void BackUpOKSetUp(string Id, string Pass)
	{
		// Shows the completed state: swaps the panel sprite, fills and locks both fields, and
		// replaces the OK and cancel buttons with the BackUpOK button.
		GetComponent<Image>().sprite = BackUpOK;
		IDinput.text = Id;
		Pswdinput.text = Pass;
		IDinput.interactable = false;
		Pswdinput.interactable = false;
		OptOKButton.SetActive(false);
		CacelButton.SetActive(false);
		BackUpOKButton.SetActive(true);
		isBackUp = true;
	}
	/// <summary>
	/// テキストを空にしてリセット
	/// </summary>
	public void ResetTexts()
	{
		IDinput.text = string.Empty;
		Pswdinput.text = string.Empty;
		BackUpOKButton.SetActive(false);
	}

	/// <summary>
	/// 内容確認
	/// </summary>
	public void CheckforTransferIDs()
	{
		// Both fields must be non-empty and at least 6 characters; for example, a 5-character
		// password gets the length warning and nothing is sent.
		if (IDinput.text.Length == 0 || Pswdinput.text.Length == 0)
		{
			Warning.GetComponent<Text>().text = "記入漏れがあります！";
			Warning.SetActive(true);

			return;
		}

		if (IDinput.text.Length < 6 || Pswdinput.text.Length < 6)
		{
			Warning.GetComponent<Text>().text = "設定できる文字数は６文字以上です！";
			Warning.SetActive(true);

			return;
		}
		WWWForm form = new WWWForm();
		JsonData JsDt = new JsonData();

		//IDとパスワードの設定
		JsDt["transferId"] = IDinput.text;
		JsDt["password"] = Pswdinput.text;

		// The request carries the player uid plus a JSON params string holding transferId and
		// password.
		form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
		form.AddField("params", JsDt.ToJson());

		StartCoroutine(NetworkManager.Post(OnFinish, form, "transferSettingAPI", WebAPIType.Common));
	}
	void OnFinish(JSONNode data)
	{
		HomeOptionWindows win = GetComponentInParent<HomeOptionWindows>();
		//エラーチェック
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
		{
			// Window 7 of the parent options window opens on both outcomes; only the popup shown
			// differs.
			if (win)
			{
				win.OpenWindow(7);
			}
			FailedWin.SetActive(true);
			UnityEngine.Debug.Log("Home:Option  Failed setting TransferID");
			return;
		}

		//成功通知
		if (win)
		{
			win.OpenWindow(7);
		}
		isBackUp = true;
		BackUpOKSetUp(IDinput.text, Pswdinput.text);
		SccessWin.SetActive(true);
		OptOKButton.SetActive(false);
		IDinput.interactable = false;
		Pswdinput.interactable = false;
		UnityEngine.Debug.Log("Home:Option  BackUp Sccess:ID" + IDinput.text);
	}
	/// <summary>
	/// バックアップ失敗
	/// </summary>
	public void BackUpFailed()
	{
		// Hides both popups and clears the fields; isBackUp stays as it was.
		SccessWin.SetActive(false);
		FailedWin.SetActive(false);
		ResetTexts();
	}
}
