/*
 * Runs the shop's three buttons and both ways of buying. A button click posts its goods ID to
 * shopAPI, and OnFinish opens the matching shop window, keeping it in curWindow and saveWindow. An
 * item click in a shop either opens a confirmation window, which leads to ItemPurchaseProcess and
 * paymentAPI, or, for store-bought crystals, posts to paymentBeforeAPI and hands the returned
 * transaction to Purchaser. Request values are kept in fields (goods, shopId, api_*) because the
 * replies are handled in separate callbacks. The static lock_click is shared with the windows to
 * stop repeated store requests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using torretroLib;
using LitJson;
using multi;
using SimpleJSON;
using utage;

/// <summary>
/// Runs the shop buttons, opens each shop window after shopAPI answers, and drives both crystal
/// exchanges and store payments.
/// </summary>
public class PurchaseController : MonoBehaviour {
	//アイテム識別用ID
	public const int Goods_Heart_ID = 3;
	/// <summary>
	/// These IDs are used only for shopAPI and the OnFinish switch; item Goods values in
	/// OnPurchaseClickButton use a different numbering, where 3 is crystal.
	/// </summary>
	public const int Goods_Evi_ID = 2;
	public const int Goods_Crystal_ID = 1;

	/// <summary>
	/// Set by the first Awake; the popup windows reach this controller through it.
	/// </summary>
	public static PurchaseController purchaseController;

	//プレイヤーデータ
	[SerializeField]
	private PlayerDataManager playerData;

	//Assetbundleの中にあるオブジェクトにアクセスするManifest
	private AssetBundleManifest manifest;

	//トリガーするボタンのGameObject
	[SerializeField]
	private Button cristalButton;
	[SerializeField]
	private Button ebiButton;
	[SerializeField]
	private Button heartButton;

	//ボタンのFade_Down演出を用意しただめにイベントトリガーを使用
	//押した時/押している間/離した時
	[SerializeField]
	private EventTrigger cristalTrigger;
	[SerializeField]
	private EventTrigger eviTrigger;
	[SerializeField]
	private EventTrigger heartTrigger;

	//それぞれのトリガー用Animator
	[SerializeField]
	private Animator heartButtonAnimator;
	[SerializeField]
	private Animator eviButtonAnimator;
	[SerializeField]
	private Animator cristalButtonAnimator;
	[SerializeField]
	private Transform parent;
	[SerializeField]
	private GameObject curtain;

	/// <summary>
	/// curWindow is the window in front; saveWindow is the last shop window opened by OnFinish,
	/// restored by loadWindow when a check or complete window closes.
	/// </summary>
	private Window curWindow;
	private Window preWindow;
	private Window saveWindow;

	/// <summary>
	/// Holds the last instanceWindow result, which is null when the window already existed, so the
	/// per-goods fields below are only overwritten with real objects.
	/// </summary>
	private GameObject shopWindowObject;
	private GameObject heartWindowObject;
	private GameObject evidenceWindowObject;
	private GameObject cristalWindowObject;

	/// <summary>
	/// Written by CreateShopWindow and read by OnFinish, which uses it instead of the reply to pick
	/// a window.
	/// </summary>
	private int goods;
	/// <summary>
	/// Set on every item click and read later by PaymentBefore for BuyProduct.
	/// </summary>
	private int shopId;
	//お知らせ連打防止
	private bool isLocked = false;

	/// <summary>
	/// Static so the windows can clear it; while true, repeat clicks on a crystal item send no
	/// further paymentBeforeAPI request.
	/// </summary>
	public static bool lock_click;

	//API差込み用
	private int api_priceTo;
	/// <summary>
	/// Kept between ItemPurchaseProcess and PurchaseFinish, whose reply does not carry them.
	/// </summary>
	private int api_countTo;
	private int api_goodsTo;

	public GameObject Curtain{ get { return this.curtain;} }

	public Window CurWindow{
		get{ 
			return this.curWindow;
		} 
		set{ 
			this.curWindow = value;
		} 
	}

	public Window PreWindow{
		get{ 
			return this.preWindow;
		} 
		set{ 
			this.preWindow = value;
		} 
	}

	public Window SaveWindow{
		get{ 
			return this.saveWindow;
		} 
		set{ 
			this.saveWindow = value;
		} 
	}

	/// <summary>
	/// The first instance wins; later ones never replace the static reference.
	/// </summary>
	private void Awake()
	{
		if(purchaseController == null){
			purchaseController = this;
		}
	}

	/// <summary>
	/// Each trigger gets three entries; lock_click is reset because a static keeps its value across
	/// scene loads.
	/// </summary>
	private void Start () {
		//各ボタンの上にイベントトリガーをセット
		setButtonTriggers (heartTrigger,heartButtonAnimator,Goods_Heart_ID);
		setButtonTriggers (eviTrigger,eviButtonAnimator, Goods_Evi_ID);
		setButtonTriggers (cristalTrigger,cristalButtonAnimator,Goods_Crystal_ID);
		//連打防止のボタンロック解除
		lock_click = false;
	}

	//それぞれのトリガーにセットアップ
	private void setButtonTriggers(EventTrigger trigger,Animator animator,int window)
	{
		setTrigger (trigger, animator,EventTriggerType.PointerDown, window);
		setTrigger (trigger, animator,EventTriggerType.PointerUp, window);
		setTrigger (trigger, animator,EventTriggerType.PointerClick, window);
			
	}

	/// <summary>
	/// Only PointerDown, PointerUp and PointerClick get entries; any other type adds nothing.
	/// </summary>
	private void setTrigger(EventTrigger trigger, Animator animator, EventTriggerType type,int window)
	{
		// A newly added EventTrigger may have no list yet.
		if (trigger.triggers == null) {
			trigger.triggers = new List<EventTrigger.Entry> ();
		}
		EventTrigger.Entry entry = new EventTrigger.Entry ();
		entry.eventID = type;
		// Pressed stays true while the pointer is held, for the press animation; a click plays
		// Clicked and opens the goods' shop.
		switch (type) {
		case EventTriggerType.PointerUp:
			entry.callback.AddListener ((eventData) => {
				animator.SetBool ("Pressed", false);
			 });
			break;
		case EventTriggerType.PointerDown:
			entry.callback.AddListener ((eventData) => {
				animator.SetBool("Pressed", true);
			});
			break;
		case EventTriggerType.PointerClick:
			entry.callback.AddListener ((eventData) => {
				animator.SetTrigger("Clicked");
				CreateShopWindow(window);
			});
			break;
		default:
			entry = null;
			break;
		}
		if (entry != null) {
			trigger.triggers.Add (entry);
		}
	}

	//ウィンドウ生成通信
	public void CreateShopWindow(int goods)
	{
		//ボタンの操作を無効化
		setInteractable (false);
		// Closes whatever window is in front before asking for the next one.
		if (curWindow != null) {
			//今のウィンドウを閉じる
			curWindow.IsFinished ();
			Debug.Log ("curWindowFinish");
		}
		// On success the curtain stays shown; only the error path in OnFinish hides it.
		curtain.SetActive (true);

		// Saved because OnFinish chooses the window from this field, not from the reply.
		this.goods = goods;

		//お知らせ保持リセット
		isLocked = false;

		JsonData jd = new JsonData();
		jd["goods"] = goods;

		WWWForm form = new WWWForm();
		form.AddField("uid", playerData.Uid);
		form.AddField("params", jd.ToJson());

		// The reply goes to OnFinish.
		StartCoroutine(NetworkManager.Post(OnFinish,form ,"shopAPI"));

	}
	//API成功処理
	public void OnFinish(JSONNode data)
	{
		// On error the click lock is cleared, the buttons are re-enabled and the curtain is hidden.
		if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.None, string.Empty, "shopAPI")) {
			lock_click = false;
			curtain.SetActive (false);
			setInteractable (true);
			return;
		}
		Debug.Log("shopのデータ" + data + "おわり");


		// Any goods other than 1 to 3 opens nothing, so curWindow stays as it was and is still
		// copied to saveWindow.
		switch (goods) {
		case Goods_Heart_ID:
			// instanceWindow returns null if the window already exists; GetInstance then reuses
			// the live one.
			shopWindowObject = instanceWindow("HeartShopWindow");
			if (shopWindowObject != null) {
				heartWindowObject = shopWindowObject;
			}
			curWindow = HeartWindow.GetInstance (shopWindowObject,data["shop"]);
			Debug.Log("curWindow is " + curWindow);
			break;
		case Goods_Evi_ID:
			shopWindowObject = instanceWindow("EvidenceShopWindow");
			if (shopWindowObject != null) {
				evidenceWindowObject = shopWindowObject;
			}
			curWindow = EvidenceWindow.GetInstance (shopWindowObject,data["shop"]);
			Debug.Log("curWindow is " + curWindow);
			break;
		case Goods_Crystal_ID:
			shopWindowObject = instanceWindow("CristalShopWindow");
			if (shopWindowObject != null) {
				cristalWindowObject = shopWindowObject;
			}
			curWindow = CristalWindow.GetInstance (shopWindowObject,data["shop"]);
			Debug.Log("curWindow is " + curWindow);
			break;
		}
		//保持用Windowにも追加
		saveWindow = curWindow;

		// Buttons return only after the reply; they were disabled when the request was sent.
		setInteractable(true);
	}

	//購入完了のウィンドウ生成
	public void createCompleteWindow(int pric,int coun,int good)
	{
		// Clears the store click lock, so a crystal item can be clicked again after a completed
		// purchase.
		lock_click = false;
		// On repeat opens instanceWindow gives null and GetInstance reactivates the existing
		// window.
		curWindow = PurchaseCompleteWindow.GetInstance (instanceWindow("PurchaseCompleteWindow"),pric,coun,good);
	}
	//年齢認証のウィンドウ生成
	public void createAgeWindow()
	{
		curWindow = AgeVerificationWindow.GetInstance (instanceWindow("AgeVerificationWindow"));
	}
	//購入制限チェックのウインドウ生成
	public void createPermWindow()
	{
		curWindow = CheckPermissionWindow.GetInstance (instanceWindow("CheckPermissionWindow"));
	}
	//購入不可のウィンドウ生成
	public void createPermNoneWindow()
	{
		curWindow = PermissionNoneWindow.GetInstance (instanceWindow("PermissionNoneWindow"));
	}
	//過剰購入チェックのウィンドウ生成
	public void createOverBuyWindow()
	{
		curWindow = OverBuyAlartWindow.GetInstance (instanceWindow("OverBuyAlartWindow"));
	}
	//品名、数量付き購入不可のウィンドウ生成
	public void createShortageWindow(int item_num)
	{
		curWindow = ShortageWindow.GetInstance (instanceWindow("ShortageWindow"),item_num);
	}
		//重要なお知らせのウィンドウ生成
	public void createImportantWindow()
	{
		curWindow = ImportantWindow.GetInstance (instanceWindow("ImportantWindow"));
	}

	//とりあえずウインドウの呼び戻し
	public void loadWindow()
	{
		// With no saved shop window, curWindow is left unchanged.
		if(saveWindow!=null) curWindow = saveWindow;
	}

	private void setInteractable(bool action)
	{
		// Each button is optional and skipped when unset.
		if (heartButton != null) {
			heartButton.interactable = action;
		}
		if (ebiButton != null) {
			ebiButton.interactable = action;
		}
		if (cristalButton != null) {
			cristalButton.interactable = action;
		}
		Debug.Log("SetInteractable" + action);
	}

	/// <summary>
	/// Returns null when a clone with this name is already a child, so each window is created once;
	/// the caller must accept null.
	/// </summary>
	private GameObject instanceWindow(string windowName)
	{
		// Instantiate names a copy with the "(Clone)" suffix, which is what this lookup matches.
		if(transform.FindChild(windowName + "(Clone)") == null)
		{
			GameObject obj = (GameObject)Resources.Load("Prefabs/" + windowName) as GameObject;
			var newButton = Instantiate(obj) as GameObject;
			// Passing false keeps the prefab's local layout under the new parent instead of its
			// world position.
			newButton.transform.SetParent(parent,false);

			newButton.transform.localScale = new Vector3(1,1,1);
			return newButton;
		}
		else
		{
			return null;
		}
	}

	//API差込み
	public void ItemPurchaseProcess(int shopId,int price,int count,int goods)
	{
		//api用パラメータのセット
		api_priceTo = price;
		api_countTo = count;
		api_goodsTo = goods;

		//transactionId(このままでOK)
		JsonData jD = new JsonData();
		jD["shopId"] = shopId;
		// Exchanges send an empty transactionId; store purchases get theirs from paymentBeforeAPI.
		jD["transactionId"] = string.Empty;

		WWWForm form = new WWWForm();
		form.AddField("uid", playerData.Uid);
		form.AddField("params", jD.ToJson());

		StartCoroutine(NetworkManager.Post(PurchaseFinish, form,"paymentAPI"));
	}

	//API送信処理
	public void PurchaseFinish(JSONNode data)
	{
		//購入完了チェック画面を閉じる
		PurchaseCheckWindow.checkWindow.IsFinished ();
		if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.None, string.Empty, "paymentAPI")) {
			return;
		}
		Debug.Log("ショップ購入の後処理");
		Debug.Log(data);

		//playerデータ反映
        playerData.CurCrystal = (int)data["player"]["crystal"].AsInt;
		playerData.CurEvi = (int)data["player"]["evi"].AsInt;
		playerData.CurHeart = (int)data["player"]["heart"].AsInt;
		playerData.HeartCurSeconds =(int)data["player"]["heartCureSeconds"].AsInt;
		playerData.HeartCurTime = (string)data["player"]["heartCureTime"];

		// Uses the values saved in ItemPurchaseProcess; for example, price 50, count 3, goods 1
		// shows the heart result and the matching analytics event.
		purchaseController.createCompleteWindow (api_priceTo,api_countTo,api_goodsTo);
	}

	//クリスタルショップの購入処理
	public void OnPurchaseClickButton(BaseEventData eventData)
	{
		//アイテム情報の取得
		PurchaseItem item = eventData.selectedObject.GetComponent<PurchaseItem>();
		shopId = item.ID;
		Debug.Log("検査8:shopID = " + shopId);
		Debug.Log("ID : " + item.ID);

		// Goods 3 is a crystal bought through the store; anything else is a crystal exchange
		// needing confirmation.
		if (item.Goods != 3) {
			Debug.Log ("goods = " + item.Goods);
			Debug.Log("検査9:shopID = " + shopId);
			// The check window's button later calls ItemPurchaseProcess with these values.
			curWindow = PurchaseCheckWindow.GetInstance(instanceWindow("PurchaseCheckWindow"),shopId,item.Price,item.Count,item.Goods);
		} else if (!lock_click) {
			Debug.Log ("クリスタルショップウィンドウ生成");
			//イベントトリガーの呼び出し回数を制限するために、クリックしたらロックして、次回ウィンドウ生成時に解除
			lock_click = true;

			//shopIdを送る
			Debug.Log("ID = " + item.ID);
			JsonData jd = new JsonData();
			Debug.Log("検査1:shopID = " + item.ID);
			jd["shopId"] = item.ID;
			Debug.Log("検査2:shopID = " + jd["shopId"]);

			WWWForm form = new WWWForm();
			form.AddField("uid", playerData.Uid);
			form.AddField("params", jd.ToJson());
			Debug.Log("検査3:shopID = " + jd["shopId"]);

			// The reply goes to PaymentBefore.
			StartCoroutine(NetworkManager.Post(PaymentBefore,form ,"paymentBeforeAPI"));
		}
	}
	//クリスタルショップ購入のストア課金通信
	public void PaymentBefore(JSONNode data)
	{
		// On error the lock is cleared so the player can try again; on success it stays set until
		// createCompleteWindow or unLock.
		if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.None, string.Empty, "paymentBeforeAPI")) {
			lock_click = false;
			return;
		}

		// Cleared on success either way.
		if(isLocked){
			isLocked = false;//newsジェネレート不可
		}
		Debug.Log(data);
		Debug.Log("検査10:shopID = " + shopId);
		//Purchaseの初期化、製品ロードが成功していれば
		if (Purchaser.Instance.Initialize())
		{
			//shopIDとtransactionIDを送る
			Purchaser.Instance.BuyProduct(shopId,(string)data["transactionId"],playerData);

		}
		Debug.Log("検査11:shopID = " + shopId);
	}


	//購入不可のウィンドウを出して購入ウィンドウの連打を防ぐ為のロック解除
	public void unLock()
	{
		// Clears the store click lock.
		lock_click =false;
	}
}
