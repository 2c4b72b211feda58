using UnityEngine;

/// <summary>
/// ホーム内オプション：オプションウィンドウと、その上に開く各ポップウィンドウ(番号で指定)
/// </summary>
public class HomeOptionWindows : MonoBehaviour
{
	public WindowAnimation OptionWin;
	public GameObject[] PopWindows;

	/// <summary>
	/// オプションを開く
	/// </summary>
	public void OpenOptionWindow()
	{
		gameObject.SetActive(true);
		ClosePopWindow();
		OptionWin.Init();
		OptionWin.WindowOpenAnimation();
	}

	/// <summary>
	/// Opens pop window num over whatever is open (6 name confirm, 7 transfer result).
	/// </summary>
	public void OpenWindow(int num)
	{
		PopWindows[num].SetActive(true);
	}

	/// <summary>
	/// ポップウィンドウを全て閉じてオプションに戻る
	/// </summary>
	public void ClosePopWindow()
	{
		foreach (GameObject win in PopWindows)
		{
			if (win != null)
			{
				win.SetActive(false);
			}
		}
	}

	public void CloseOptionWindow()
	{
		ClosePopWindow();
		OptionWin.WindowCloseAnimation();
	}
}
