using UnityEngine;
using SimpleJSON;
using utage;

/// <summary>
/// Shop window of crystal items; like HeartWindow, one shared instance is set up from
/// shopAPI's list or shown again.
/// </summary>
public class CristalWindow : Window
{
	public static CristalWindow cristalWindow;

	private void Awake()
	{
		cristalWindow = this;
	}

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	public static CristalWindow GetInstance(GameObject obj, JSONNode data)
	{
		if (obj != null)
		{
			cristalWindow.init(cristalWindow, obj, data);
		}
		else
		{
			cristalWindow.window.SetActive(false);
			cristalWindow.window.SetActive(true);
		}
		return cristalWindow;
	}

	public override bool IsFinished()
	{
		if (cristalWindow.animator != null && cristalWindow.animator.isActiveAndEnabled)
		{
			cristalWindow.animator.SetTrigger(CLOSE_WINDOW);
		}
		PurchaseController.purchaseController.Curtain.SetActive(false);
		return false;
	}

	public override void Move()
	{
	}
}
