/*
 * Closes the option window among the parents, when there is one, and then opens the home screen's
 * information window.
 */
using UnityEngine;

/// <summary>
/// ホーム内オプション：お知らせ表示クラス
/// </summary>
public class HomeOptionInfo : MonoBehaviour
{
	/// <summary>
	/// オプションを閉じる
	/// </summary>
	public void OpenInfo()
	{
		HomeOptionWindows optwindows = GetComponentInParent<HomeOptionWindows>();
		if (optwindows)
		{
			optwindows.CloseOptionWindow();
		}
		HomeSceneManager.manager.infowin.SetWindow_Active();
	}
}
