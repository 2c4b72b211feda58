using UnityEngine;
using utage;

/// <summary>
/// Age check before a store purchase; closing it returns to the saved shop window.
/// </summary>
public class AgeVerificationWindow : Window {

	public static AgeVerificationWindow ageWindow;

	private void Awake()
	{
		ageWindow = this;
	}

	/// <summary>
	/// A null obj means the window already exists and is only shown again.
	/// </summary>
	public static AgeVerificationWindow GetInstance(GameObject obj){
		ageWindow.transform.SetAsLastSibling();
		if (obj != null) {
			ageWindow.init(ageWindow, obj);
		} else {
			ageWindow.window.SetActive (true);
		}
		ageWindow.decitionButton.onClick.RemoveAllListeners ();
		ageWindow.decitionButton.onClick.AddListener (() => ageWindow.IsFinished ());
		return ageWindow;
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
