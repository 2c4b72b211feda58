/*
 * A single confirmation window for exchanging crystals for goods. GetInstance rewires the decision
 * button and builds the message from goods, count and price. On confirm the button starts
 * PurchaseController.ItemPurchaseProcess and, for goods 1 or 2, closes the heart or evidence
 * window. IsFinished hides it and calls loadWindow.
 */
using UnityEngine;
using utage;

public class PurchaseCheckWindow : Window {

	public static PurchaseCheckWindow checkWindow;
	private string names;

	private static int price_to;
	private static int count_to;
	private static int goods_to;
	private static int shopID_to;

	private void Awake()
	{
		checkWindow = this;
	}

	public static PurchaseCheckWindow GetInstance(GameObject obj,int shopID,int price,int count,int goods){
		checkWindow.transform.SetAsLastSibling();
		if (obj != null) {
			checkWindow.init(checkWindow,obj);
		}

		// Clearing the listeners first keeps the handlers from earlier calls, with their old
		// shopID, price and values, from firing again. The purchase listener is added before the
		// close listener, so it runs first.
		checkWindow.decitionButton.onClick.RemoveAllListeners ();
		checkWindow.decitionButton.onClick.AddListener (()=>{
			Debug.Log("PurchaseCheckWindow = "+shopID);
			PurchaseController.purchaseController.ItemPurchaseProcess(shopID, price, count, goods);
		});
		if (goods == 1) {
			checkWindow.decitionButton.onClick.AddListener (()=>{
				Debug.LogWarning("It Must Be Heart: " + goods);
				HeartWindow.heartWindow.IsFinished ();
			});
		} else if (goods == 2) {
			checkWindow.decitionButton.onClick.AddListener (()=>{
				Debug.LogWarning("It Must Be Evi: " + goods);
				EvidenceWindow.evidenceWindow.IsFinished ();
			});
		}
		if (obj == null) {
			checkWindow.window.SetActive (true);
		}
		// For a goods value outside 1 to 3, names keeps whatever this instance held before.
		if (goods == 1) {
			checkWindow.names = "ハート";
		} else if (goods == 2) {
			checkWindow.names = "エビ";
		} else if (goods == 3) {
			checkWindow.names = "クリスタル";
		}
		checkWindow.text.text = checkWindow.names + "<color=#E8107BFF>" + count+ "</color>個と\nクリスタル<color=#E8107BFF>"+price+"</color>個を交換します\nよろしいですか？";

		return checkWindow;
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
