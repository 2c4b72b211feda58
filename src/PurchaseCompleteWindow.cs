/*
 * A single completion window. GetInstance sets up its close button and message, then sends a
 * purchase analytics event through AdjustManager. The event is chosen by matching the price
 * against PurchaseManager.tempItemInfo. IsFinished hides the window and calls loadWindow.
 */
using UnityEngine;
using UnityEngine.Events;
using utage;

public class PurchaseCompleteWindow : Window {

	public static PurchaseCompleteWindow compWindow;
	private string names;

	private void Awake()
	{
		compWindow = this;
	}

	public static PurchaseCompleteWindow GetInstance(GameObject obj,int price,int count,int goods){
		compWindow.transform.SetAsLastSibling();
		if (obj != null) {
			compWindow.init (compWindow, obj);
		}
		// After clearing, the button always closes this window. For goods 3 it also closes the
		// crystal window afterwards.
		compWindow.decitionButton.onClick.RemoveAllListeners ();
		compWindow.decitionButton.onClick.AddListener(() => compWindow.IsFinished ());
		if (goods == 3) {
			compWindow.decitionButton.onClick.AddListener (()=>{
				Debug.LogWarning("It Must Be Crystal: " + goods);
				CristalWindow.cristalWindow.IsFinished ();
			});
		}
		if (obj == null) {
			compWindow.window.SetActive (true);
		}
		if (goods == 1) {
			compWindow.names = "ハート";
		} else if (goods == 2) {
			compWindow.names = "エビ";
		} else if (goods == 3) {
			compWindow.names = "クリスタル";
		}
		compWindow.text.text = "\n" + compWindow.names + "を<color=#E8107BFF>" + count+ "</color>個獲得しました！";
		// For goods 3 this replaces the count message built just above.
		if (goods == 3) {
			compWindow.text.text = "\nご購入ありがとうございます";
		}

		// Prices are compared in index order and the first match picks the event. Example: for
		// goods 2 with a price equal to tempItemInfo[2].price, evi3 is tracked, unless index 0 or
		// 1 has the same price. If nothing matches, or goods is 3, no event is sent. Indexing runs
		// up to 3 for hearts and 7 for evi, so tempItemInfo needs that many entries unless an
		// earlier one matches.
		if (goods == 1) {
			if (price == PurchaseManager.tempItemInfo [0].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.heart1);
			} else if (price == PurchaseManager.tempItemInfo [1].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.heart2);
			} else if (price == PurchaseManager.tempItemInfo [2].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.heart3);
			} else if (price == PurchaseManager.tempItemInfo [3].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.heart4);
			}
		} else if (goods == 2) {
			if (price == PurchaseManager.tempItemInfo [0].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi1);
			} else if (price == PurchaseManager.tempItemInfo [1].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi2);
			} else if (price == PurchaseManager.tempItemInfo [2].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi3);
			} else if (price == PurchaseManager.tempItemInfo [3].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi4);
			} else if (price == PurchaseManager.tempItemInfo [4].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi5);
			} else if (price == PurchaseManager.tempItemInfo [5].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi6);
			} else if (price == PurchaseManager.tempItemInfo [6].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi7);
			} else if (price == PurchaseManager.tempItemInfo [7].price) {
				AdjustManager.trackAdjustEvent (AdjustManager.evi8);
			}
		}
		return compWindow;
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
