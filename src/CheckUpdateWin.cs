using UnityEngine;


/// <summary> アップデートがありますウィンドウの制御
/// 
/// </summary>
public class CheckUpdateWin : MonoBehaviour
{
	[SerializeField] WindowAnimation checkWin;//確認ウィンドウ

	/// <summary> 確認ウィンドウのアクティブをtrueにして表示させる
	/// 
	/// </summary>
	public void SetWindow_Active()
	{
		// Init runs before activation and the open animation so every open starts from the initial
		// state.
		checkWin.Init();
		gameObject.SetActive(true);
		checkWin.WindowOpenAnimation();
	}

	/// <summary> OKボタンを押したときの処理
	/// 
	/// </summary>
	public void OKButton()
	{
		// OK does not close the window; it ends the app.
		Debug.Log("アプリを終了");
		Application.Quit();
	}
}
