/*
 * Shows an error message with one button and remembers the error type and an optional next scene.
 * The button quits on maintenance or serious errors, resends pending network posts, or restarts a
 * timed-out download. It then hides the window and loads the next scene if one was given.
 */
using System.Collections.Generic;
using LoadAsset;
using multi;
using UnityEngine;
using UnityEngine.UI;


/// <summary> エラーの種類
/// 
/// </summary>
public enum ERROR_TYPE
{
	Network,	//通信エラー
	Maintenance,//メンテナンス中
	Normal,		//通常のエラー
	API,		//APIのエラー
	Timeout,	//ダウンロードのタイムアウト
	Serious,	//続けられないエラー
}

/// <summary> エラーウィンドウの制御
/// メッセージとボタンを表示し、ボタンを押すとエラーの種類に応じて処理する
/// </summary>
public class ErrorWindow : MonoBehaviour
{
	[SerializeField] Text message;//メッセージ
	[SerializeField] Button button;//OKボタン

	private ERROR_TYPE type;
	private SceneState nextScene = SceneState.None;

	private void Awake()
	{
		button.onClick.AddListener(OnButton);
	}

	public void Execute(ERROR_TYPE type)
	{
		// Only this overload uses DefaultMessage. Network, Normal, API and Maintenance errors all
		// get the generic text.
		Execute(type, SceneState.None, DefaultMessage(type));
	}

	public void Execute(ERROR_TYPE type, string str)
	{
		Execute(type, SceneState.None, str);
	}

	/// <summary> エラーウィンドウを表示する
	/// nextSceneがNone以外なら、ボタンを押した後そのシーンに移動する
	/// </summary>
	public void Execute(ERROR_TYPE type, SceneState nextScene, string str)
	{
		Debug.Log("ErrorWindow : " + type + " " + str);
		this.type = type;
		this.nextScene = nextScene;
		message.text = str;
		gameObject.SetActive(true);
	}

	/// <summary> エラーウィンドウを閉じる
	/// 
	/// </summary>
	public void SetErrorWindowFalse()
	{
		gameObject.SetActive(false);
	}

	/// <summary> ボタンを押したときの処理
	/// 
	/// </summary>
	void OnButton()
	{
		switch (type)
		{
			case ERROR_TYPE.Maintenance:
			case ERROR_TYPE.Serious:
				// 続けられないのでアプリを終了
				Application.Quit();
				return;

			case ERROR_TYPE.Network:
				// 失敗したAPIが残っていれば送り直す。最後の一つが成功した時にNetworkManagerがウィンドウを閉じる
				if (NetworkManager.APIBackUp.Count > 0)
				{
					// Iterating over a copy keeps the loop valid even if the backup dictionary
					// changes while the retries start.
					foreach (KeyValuePair<string, NetworkManager.APIBackupClass> api in new List<KeyValuePair<string, NetworkManager.APIBackupClass>>(NetworkManager.APIBackUp))
					{
						StartCoroutine(NetworkManager.Post(api.Value.callback, api.Value.form, api.Key));
					}
					// Returning here leaves the window open and skips any scene change. When
					// nothing is left to retry, a network error just closes the window.
					return;
				}
				break;

			case ERROR_TYPE.Timeout:
				// ダウンロード中ならダウンロードをやり直す
				if (BundleFileManager.Instance != null)
				{
					BundleFileManager.Instance.CloseErrorWindow();
					BundleFileManager.Instance.UsualDownLoad();
				}
				break;
		}

		SetErrorWindowFalse();
		// nextScene always comes from the latest Execute call, so the shorter overloads reset it
		// to None.
		if (nextScene != SceneState.None)
		{
			SceneLoadManager.Instance.LoadNextScene(nextScene);
		}
	}

	string DefaultMessage(ERROR_TYPE type)
	{
		switch (type)
		{
			case ERROR_TYPE.Timeout:
				return "通信がタイムアウトしました。\n通信環境の良い場所で再度お試しください。";
			case ERROR_TYPE.Serious:
				return "予期せぬエラーです。\n アプリケーションを終了します。";
			default:
				return "予期せぬエラーが発生しました。";
		}
	}
}
