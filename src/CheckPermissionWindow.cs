using UnityEngine;
using utage;

/// <summary>
/// Purchase-limit check before a store purchase; closing it returns to the saved shop window.
/// </summary>
public class CheckPermissionWindow : Window {

	public static CheckPermissionWindow permWindow;

	private void Awake()
	{
		permWindow = this;
	}

	/// <summary>
	/// A null obj means the window already exists and is only shown again.
	/// </summary>
	public static CheckPermissionWindow GetInstance(GameObject obj){
		permWindow.transform.SetAsLastSibling();
		if (obj != null) {
			permWindow.init(permWindow, obj);
		} else {
			permWindow.window.SetActive (true);
		}
		permWindow.decitionButton.onClick.RemoveAllListeners ();
		permWindow.decitionButton.onClick.AddListener (() => permWindow.IsFinished ());
		return permWindow;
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
