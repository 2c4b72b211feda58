using UnityEngine;
using UnityEngine.EventSystems;
using SimpleJSON;

/// <summary>
/// Item list of the open shop window: one PurchaseItem row per shopAPI entry, each click going to
/// PurchaseController.OnPurchaseClickButton. The prices are kept for the completion window's
/// analytics event.
/// </summary>
public class PurchaseManager : MonoBehaviour {

	public static PurchaseManager purcheseMana;

	/// <summary>
	/// The entries of the last list, in the server's order.
	/// </summary>
	public static ItemInfo[] tempItemInfo = new ItemInfo[0];

	public class ItemInfo
	{
		public int id;
		public int goods;
		public int count;
		public int price;
		public int sale;
	}

	[SerializeField]
	private PurchaseItem itemPrefab;
	[SerializeField]
	private Transform content;

	private void Awake()
	{
		purcheseMana = this;
	}

	public void SetItemInfo(JSONNode data)
	{
		foreach (Transform child in content)
		{
			if (child.gameObject != itemPrefab.gameObject)
			{
				Destroy(child.gameObject);
			}
		}

		tempItemInfo = new ItemInfo[data.Count];
		for (int i = 0; i < data.Count; i++)
		{
			ItemInfo info = new ItemInfo();
			info.id = data[i]["id"].AsInt;
			info.goods = data[i]["goods"].AsInt;
			info.count = data[i]["count"].AsInt;
			info.price = data[i]["price"].AsInt;
			info.sale = data[i]["sale"].AsInt;
			tempItemInfo[i] = info;

			PurchaseItem item = Instantiate(itemPrefab);
			item.gameObject.SetActive(true);
			item.transform.SetParent(content, false);
			item.setInfo(info.id, info.count, info.price, info.sale);
			item.Goods = info.goods;

			// The rows are made here, so their click is wired here to the scene's controller.
			EventTrigger trigger = item.GetComponent<EventTrigger>() ?? item.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerClick;
			entry.callback.AddListener((eventData) => PurchaseController.purchaseController.OnPurchaseClickButton(eventData));
			trigger.triggers.Add(entry);
		}
	}
}
