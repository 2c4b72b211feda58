/*
 * Shows a quit confirmation window that animates open. OK exits the application; Cancel plays the
 * close animation, and the close-finished listener registered in Awake then hides the whole
 * object.
 */
using UnityEngine;


/// <summary> アプリ終了確認ウィンドウの制御(Androidの戻るキー)
/// 
/// </summary>
public class ApplicationQuitWin : MonoBehaviour
{
	[SerializeField] WindowAnimation quitWin;//確認ウィンドウ

	void Awake()
	{
		// 閉じ終わったらウィンドウ全体を非表示にする
		quitWin.closeFinish.AddListener(() => gameObject.SetActive(false));
	}

	/// <summary> 確認ウィンドウのアクティブをtrueにして表示させる
	/// 
	/// </summary>
	public void SetWindow_Active()
	{
		// Init runs before SetActive and the open animation, so every showing starts from the
		// window's reset state.
		quitWin.Init();
		gameObject.SetActive(true);
		quitWin.WindowOpenAnimation();
	}

	/// <summary> OKボタンを押したときの処理
	/// 
	/// </summary>
	public void OKButton()
	{
		Debug.Log("アプリを終了");
		Application.Quit();
	}

	/// <summary> キャンセルボタンを押したときの処理
	/// 
	/// </summary>
	public void CancelButton()
	{
		quitWin.WindowCloseAnimation();
	}
}
