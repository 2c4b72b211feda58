/*
 * A single notice window kept in a static field that Awake sets. GetInstance brings it to the
 * front and shows it. IsFinished hides it and also closes the crystal window.
 */
using UnityEngine;
using utage;

public class PermissionNoneWindow : Window {

	public static PermissionNoneWindow noneWindow;

	private void Awake()
	{
		noneWindow = this;
	}

	/// <summary>
	/// A non-null obj goes through init, and null only reactivates the window. The static field is
	/// set only in Awake, so that must run before this.
	/// </summary>
	public static PermissionNoneWindow GetInstance(GameObject obj){
		noneWindow.transform.SetAsLastSibling();
		if (obj != null) {
			noneWindow.init(noneWindow,obj);
			Debug.Log ("PermissionNoneWindow生成");
		} else if(obj == null) {
			noneWindow.window.SetActive (true);
		}
		return noneWindow;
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
