using UnityEngine;
using utage;

/// <summary>
/// Shown when a balance is short (GameErrorProcess): item_num 1 crystal, 2 evi, 3 heart, the same
/// numbers as PurchaseController's goods, so OK opens that shop.
/// </summary>
public class ShortageWindow : Window {

	public static ShortageWindow shortageWindow;
	private static readonly string[] names = { string.Empty, "クリスタル", "エビ", "ハート" };

	private void Awake()
	{
		shortageWindow = this;
	}

	public static ShortageWindow GetInstance(GameObject obj, int item_num){
		shortageWindow.transform.SetAsLastSibling();
		if (obj != null) {
			shortageWindow.init(shortageWindow, obj);
		} else {
			shortageWindow.window.SetActive (true);
		}
		shortageWindow.text.text = names[item_num] + "が不足しています\n購入しますか？";
		shortageWindow.decitionButton.onClick.RemoveAllListeners ();
		shortageWindow.decitionButton.onClick.AddListener (() => {
			shortageWindow.IsFinished ();
			PurchaseController.purchaseController.CreateShopWindow (item_num);
		});
		return shortageWindow;
	}
	public override bool IsFinished()
	{
		window.SetActive (false);
		PurchaseController.purchaseController.unLock ();
		return false;
	}
	public override void Move()
	{

	}
}
