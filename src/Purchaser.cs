using UnityEngine;
using UnityEngine.Purchasing;
using LitJson;
using SimpleJSON;
using multi;

/// <summary>
/// Real-money crystal purchase through the store. The server hands out the transactionId first
/// (paymentBeforeAPI); a purchase the store reports paid is then sent with paymentAPI, which
/// credits the crystals. An unpaid purchase ends here and unlocks the shop.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	private static Purchaser instance;

	public static Purchaser Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("Purchaser");
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<Purchaser>();
			}
			return instance;
		}
	}

	private bool initialized;
	private int shopId;
	private PlayerDataManager playerData;

	/// <summary>
	/// 課金の初期化(成功していればtrue)
	/// </summary>
	public bool Initialize()
	{
		initialized = true;
		return initialized;
	}

	public void BuyProduct(int shopId, string transactionId, PlayerDataManager playerData)
	{
		if (!initialized)
		{
			return;
		}
		this.shopId = shopId;
		this.playerData = playerData;
		// The transactionId goes with the purchase as its payload and comes back with the receipt.
		Store.InitiatePurchase("crystal_" + shopId, transactionId, this);
	}

	public void ProcessPurchase(Product product)
	{
		JsonData jd = new JsonData();
		jd["shopId"] = shopId;
		jd["transactionId"] = product.transactionID;
		jd["receipt"] = product.receipt;

		WWWForm form = new WWWForm();
		form.AddField("uid", playerData.Uid);
		form.AddField("params", jd.ToJson());
		StartCoroutine(NetworkManager.Post(PaymentFinish, form, "paymentAPI"));
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("Purchaser: 購入されませんでした " + product.definitionId + " " + reason);
		PurchaseController.purchaseController.unLock();
	}

	private void PaymentFinish(JSONNode data)
	{
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.None, string.Empty, "paymentAPI"))
		{
			PurchaseController.purchaseController.unLock();
			return;
		}
		playerData.CurCrystal = data["player"]["crystal"].AsInt;
		playerData.CurEvi = data["player"]["evi"].AsInt;
		playerData.CurHeart = data["player"]["heart"].AsInt;

		// The item's place in the crystal list picks its analytics event (crystal1..9).
		int price = 0;
		int count = 0;
		com.adjust.sdk.AdjustEvent[] events = { AdjustManager.crystal1, AdjustManager.crystal2, AdjustManager.crystal3,
			AdjustManager.crystal4, AdjustManager.crystal5, AdjustManager.crystal6, AdjustManager.crystal7,
			AdjustManager.crystal8, AdjustManager.crystal9 };
		for (int i = 0; i < PurchaseManager.tempItemInfo.Length; i++)
		{
			if (PurchaseManager.tempItemInfo[i].id == shopId)
			{
				price = PurchaseManager.tempItemInfo[i].price;
				count = PurchaseManager.tempItemInfo[i].count;
				if (i < events.Length)
				{
					AdjustManager.trackAdjustEvent(events[i], true, price);
				}
			}
		}
		// The completion window counts goods as PurchaseItem does: 3 is crystal.
		PurchaseController.purchaseController.createCompleteWindow(price, count, 3);
	}
}
