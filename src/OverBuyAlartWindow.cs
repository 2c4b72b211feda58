/*
 * A single alert window kept in a static field that Awake sets. GetInstance brings it to the front
 * and shows it. IsFinished hides it and also closes the crystal window.
 */
using UnityEngine;
using utage;

public class OverBuyAlartWindow : Window {

	public static OverBuyAlartWindow overWindow;

	private void Awake()
	{
		overWindow = this;
	}

	/// <summary>
	/// SetAsLastSibling draws it above its siblings. A non-null obj goes through init, and null
	/// just reactivates the existing window. Awake must have run first.
	/// </summary>
	public static OverBuyAlartWindow GetInstance(GameObject obj){
		overWindow.transform.SetAsLastSibling();
		if (obj != null) {
			overWindow.init(overWindow,obj);
			Debug.Log ("OverBuyAlartWindow生成");
		} else if(obj == null) {
			overWindow.window.SetActive (true);
		}
		return overWindow;
	}
	public override bool IsFinished()
	{
		window.SetActive (false);
		CristalWindow.cristalWindow.IsFinished ();
		return false;
	}
	public override void Move()
	{

	}
}
