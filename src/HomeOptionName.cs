/*
 * Lets the player edit nickname, last name and first name from the home options.
 * OptWinNameOnDisplay fills the fields from player data, and OpenNameConfirmWindow validates them
 * and shows a confirmation window. SetNewName then posts the values to the server, and OnFinish
 * stores them locally once the server check passes. InputFieldOnChange and InputFieldOnEnd lock
 * the other two fields while one is being edited.
 */
using UnityEngine;
using UnityEngine.Events;
using multi;
using LitJson;
using UnityEngine.UI;
using SimpleJSON;


/// <summary>
/// ホーム内オプション：ユーザーネーム係クラス
/// </summary>
public class HomeOptionName : MonoBehaviour
{
	public GameObject Warning;
	public GameObject Warning_NG;

	public InputField LastName;
	public InputField FirstName;
	public InputField NickName;

	[Header("確認画面関連")]
	public Text ConfirmTrueName;
	public Text ConfirmNickName;
	public Text BirthDay;

	private void Start()
	{
	}
	/// <summary>
	/// オプションの初期設定
	/// </summary>
	public void OptWinNameOnDisplay()
	{
		Warning.SetActive(false);
		Warning_NG.SetActive(false);

		string _nickName = SceneDataManager.Instance.PlayerData.NickName;
		string _L_Name = SceneDataManager.Instance.PlayerData.LastName;
		string _F_Name = SceneDataManager.Instance.PlayerData.FirstName;

		// Falls back to PlayerPrefs only when the player data value is null; an empty string is
		// used as it is.
		if (_nickName == null)
		{
			_nickName = PlayerPrefs.GetString("nick");
		}
		if(_L_Name == null)
		{
			_L_Name = PlayerPrefs.GetString("last");
		}
		if (_F_Name == null)
		{
			_F_Name = PlayerPrefs.GetString("first");
		}

		NickName.text = _nickName;
		// Calling InputFieldOnEnd with 2, 1 and 0 between them clears every read-only flag, so all
		// three fields start editable.
		InputFieldOnEnd(2);
		LastName.text = _L_Name;
		InputFieldOnEnd(1);
		FirstName.text = _F_Name;
		InputFieldOnEnd(0);
	}

	/// <summary>
	/// 確認ウィンドウを開く処理
	/// </summary>
	public void OpenNameConfirmWindow()
	{
		//空チェック
		if (NickName.text.Length == 0 || LastName.text.Length == 0 || FirstName.text.Length == 0)
		{
			Warning_NG.SetActive(false);
			Warning.SetActive(true);

			return;
		}

		//NGワードチェック
		if (Check_NG_Words())
		{
			Warning.SetActive(false);
			Warning_NG.SetActive(true);

			return;
		}
		else
		{
			Warning.SetActive(false);
			Warning_NG.SetActive(false);
		}

		// The confirmation shows the last name first, separated by a space.
		ConfirmTrueName.text = LastName.text + " " + FirstName.text;
		ConfirmNickName.text = NickName.text;
		BirthDay.text = SceneDataManager.Instance.PlayerData.BirthDay;

		HomeOptionWindows win = GetComponentInParent<HomeOptionWindows>();
		if (win)
		{
			// Window 6 of the parent options window holds the confirmation texts set above.
			win.OpenWindow(6);
		}
	}

	/// <summary>
	/// Netに新しいネームを送信
	/// </summary>
	public void SetNewName()
	{
		WWWForm form = new WWWForm();

		JsonData JsDt = new JsonData();
		// Sends the uid and a JSON params string with playerName, lastName and firstName.
		form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
		JsDt["playerName"] = NickName.text;
		JsDt["lastName"] = LastName.text;
		JsDt["firstName"] = FirstName.text;
		form.AddField("params", JsDt.ToJson());
		
		StartCoroutine(NetworkManager.Post(OnFinish, form, "playerNameAPI", WebAPIType.Common));
	}
	/// <summary>
	/// 中断する
	/// </summary>
	public void CancelSetName()
	{
		// Discards unsent edits by reloading the stored names.
		OptWinNameOnDisplay();
	}
	/// <summary>
	/// 終了する
	/// </summary>
	/// <param name="data"></param>
	void OnFinish(JSONNode data)
	{
		//エラーチェック
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
			return;

		//設定の更新
		SceneDataManager.Instance.PlayerData.NickName = NickName.text;
		SceneDataManager.Instance.PlayerData.LastName = LastName.text;
		SceneDataManager.Instance.PlayerData.FirstName = FirstName.text;
		// Reached only after the server check above passes; on an error the local names stay
		// unchanged.
		SceneDataManager.Instance.SaveName(FirstName.text, LastName.text, NickName.text);

		HomeOptionWindows win = GetComponentInParent<HomeOptionWindows>();
		if (win)
		{
			win.ClosePopWindow();
		}
		UnityEngine.Debug.Log("Home:Option  Change Name Setting: NickName: " + NickName.text + "\nLastName: " + LastName.text + "\nFirstName: " + FirstName.text);

	}

	/// <summary>
	/// Id 0 is the first name, 1 the last name and 2 the nickname; while one field is edited, the
	/// other two become read-only.
	/// </summary>
	public void InputFieldOnChange(int id)
	{
		switch (id)
		{
			case 0:
				LastName.readOnly = true;
				NickName.readOnly = true;
				break;
			case 1:
				FirstName.readOnly = true;
				NickName.readOnly = true;
				break;
			case 2:
				FirstName.readOnly = true;
				LastName.readOnly = true;
				break;
		}
	}

	/// <summary>
	/// Undoes InputFieldOnChange for the same id.
	/// </summary>
	public void InputFieldOnEnd(int id)
	{
		switch (id)
		{
			case 0:
				LastName.readOnly = false;
				NickName.readOnly = false;
				break;
			case 1:
				FirstName.readOnly = false;
				NickName.readOnly = false;
				break;
			case 2:
				FirstName.readOnly = false;
				LastName.readOnly = false;
				break;
		}
	}

	/// <summary>
	/// 不正なワードが含まれていないかチェックを行う
	/// </summary>
	/// <returns></returns>
	bool Check_NG_Words()
	{
		// ネガティブワードチェック    
		TextAsset textAsset = Resources.Load("NGwords_list/ngword_name") as TextAsset;
		// Reads the NG word list line by line; commas are stripped, so list lines may end with
		// them.
		System.IO.StringReader sr = new System.IO.StringReader(textAsset.text);
		while (sr.Peek() > -1)
		{      // csvを一行ずつ読み込み、改行ごとにstring型に格納していく
			var line = sr.ReadLine();
			var negativeWord = line.Replace(",", "");			//いちいちtextファイルにコンマつけなくていいように

			// 小文字にしてから比較する
			var myName = NickName.text.ToLower();
			if (myName.Contains(negativeWord))
			{

				return true;
			}

		}
		return false;
	}
}
