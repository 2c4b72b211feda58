using UnityEngine;
using SimpleJSON;
using utage;

/// <summary>
/// Shop window of evi (evidence) items; like HeartWindow, one shared instance is set up from
/// shopAPI's list or shown again.
/// </summary>
public class EvidenceWindow : Window
{
	public static EvidenceWindow evidenceWindow;

	private void Awake()
	{
		evidenceWindow = this;
	}

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	public static EvidenceWindow GetInstance(GameObject obj, JSONNode data)
	{
		if (obj != null)
		{
			evidenceWindow.init(evidenceWindow, obj, data);
		}
		else
		{
			evidenceWindow.window.SetActive(false);
			evidenceWindow.window.SetActive(true);
		}
		return evidenceWindow;
	}

	public override bool IsFinished()
	{
		if (evidenceWindow.animator != null && evidenceWindow.animator.isActiveAndEnabled)
		{
			evidenceWindow.animator.SetTrigger(CLOSE_WINDOW);
		}
		PurchaseController.purchaseController.Curtain.SetActive(false);
		return false;
	}

	public override void Move()
	{
	}
}
