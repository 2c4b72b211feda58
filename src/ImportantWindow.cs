using UnityEngine;
using utage;

/// <summary>
/// Important notice of the shop (a warning: no cancel button); closing it returns to the saved shop window.
/// </summary>
public class ImportantWindow : Window {

	public static ImportantWindow importantWindow;

	private void Awake()
	{
		importantWindow = this;
	}

	/// <summary>
	/// A null obj means the window already exists and is only shown again.
	/// </summary>
	public static ImportantWindow GetInstance(GameObject obj){
		importantWindow.transform.SetAsLastSibling();
		if (obj != null) {
			importantWindow.init(importantWindow, obj, true);
		} else {
			importantWindow.window.SetActive (true);
		}
		importantWindow.decitionButton.onClick.RemoveAllListeners ();
		importantWindow.decitionButton.onClick.AddListener (() => importantWindow.IsFinished ());
		return importantWindow;
	}
	public override bool IsFinished()
	{
		window.SetActive (false);
		PurchaseController.purchaseController.loadWindow ();
		return false;
	}
	public override void Move()
	{

	}
}
