using System.Collections.Generic;
using torretroLib;

/// <summary>
/// シーン内の WindowCtrl を id ごとに保持する。WindowCtrl が有効化時に登録し、無効化時に解除する。
/// </summary>
public class WindowsManager : SingletonMonoBehaviour<WindowsManager>
{
	public enum WindowsID
	{
		StoryWindow = 2,
		GalleryWindow = 6,
		FrontImageWindow = 7
	}

	/// <summary>
	/// int の id でも WindowCtrl.WindowId でも引ける辞書
	/// </summary>
	public class CtrlDictionary : Dictionary<int, WindowCtrl>
	{
		public WindowCtrl this[WindowCtrl.WindowId id]
		{
			get { return this[(int)id]; }
		}
	}

	public CtrlDictionary CtrlDic = new CtrlDictionary();

	public void AddCtrl(int id, WindowCtrl ctrl)
	{
		CtrlDic[id] = ctrl;
	}

	public void RemoveCtrl(int id)
	{
		CtrlDic.Remove(id);
	}
}
