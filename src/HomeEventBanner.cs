/*
 * Runs a horizontal carousel of event banners on the home screen by recycling three Image objects
 * in a ring: one in the centre and one parked on each side. Init filters the event JSON, records
 * each banner's destination, starts a coroutine per banner to load its sprite from a cached asset
 * bundle, builds one page-indicator image per banner and lays out the first view. Update advances
 * the carousel on a timer, and OnSwipe, OnDrug and OnFinish handle press, drag and release. Both
 * paths end in moveFinish, which re-enables input and repaints all three images. DisplayObjNum
 * indexes the centred Image and DisplayImgNum the banner shown in it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using multi;

/// <summary>
/// HomeEvent画面用バナーバナーマネージャ
/// </summary>
public class HomeEventBanner : MonoBehaviour
{
	//＝＝＝＝＝＝＝＝
	//
	//  定数、列挙体
	//
	//＝＝＝＝＝＝＝＝
	private const int BANNER_DISPLAY_COUNT = 3;// 画面に表示する個数

	//＝＝＝＝＝＝＝＝
	//
	// インスペクタ参照用
	//
	//＝＝＝＝＝＝＝＝
	public int AllBannerNum;
	[Header("Banner Obj")]
	public Image[] BannerImg = new Image[BANNER_DISPLAY_COUNT];
	/// <summary>
	/// Horizontal distance between slots: Init puts the side slots at -objWidth and +objWidth, and
	/// dragging keeps the revealed neighbour exactly this far from the centre image.
	/// </summary>
	public float objWidth;
	public Sprite debugImg;

	public Transform PochiParent;
	public GameObject PochiImg;
	[Header("画像関連")]
	public Sprite[] PochiSprites;
	/// <summary>
	/// Loaded sprites keyed by index into the filtered event list. Entries arrive asynchronously
	/// from setEventBanner, so reads go through getBannerSprite, which falls back to the loading
	/// image.
	/// </summary>
	public Dictionary<int, Sprite> BannerSprites;

	public AudioClip tap;
	public AudioClip slide;

	[Header("遷移先")]
	public GameObject gachaWindow;

	[Header("その他")]
	public GameObject[] EventNoticeObjs;

	//＝＝＝＝＝＝＝＝
	//
	// 送られて来るイベント情報
	//
	//＝＝＝＝＝＝＝＝
	private Dictionary<int, int> eventIDs;
	/// <summary>
	/// Keyed by filtered banner index like eventIDs: the type picks the destination in
	/// transitionToID, and eventIDs supplies the id passed to it.
	/// </summary>
	private Dictionary<int, int> eventTypes;


	/// <summary>
	/// ダミーを使用する場合
	/// </summary>
	private Sprite DummySprite;
	private Image[] PochiObj;

	private RectTransform[] BannerObj = new RectTransform[BANNER_DISPLAY_COUNT];
    /// <summary>
    /// Index into BannerObj of the centred Image; DisplayImgNum below is the banner it shows. Both
    /// start at 0 and the swipe changers move them together.
    /// </summary>
    private int DisplayObjNum;
	private int DisplayImgNum;

	private Vector2 centerPos = new Vector2(0, 0);
	private Vector2 rightPos;
	private Vector2 leftPos;
    private Color pressedColor = new Color(0.5f, 0.5f, 0.5f, 1);
    private Color normalColor = new Color(1f, 1f, 1f, 1);

    /// <summary>
    /// Cleared on press in OnSwipe and set again only in moveFinish, so the timer in Update pauses
    /// while the user touches the banner.
    /// </summary>
    private bool isAutoSwipe = true;
	private bool isEnabled = false;

    /// <summary>
    /// Seconds before an automatic advance. Update truncates time and compares with strict
    /// greater-than, so with 30 the advance happens once time reaches 31 (30.9 truncates to 30 and
    /// does not trigger).
    /// </summary>
    public int swipeTimeInterval = 30;
	/// <summary>
	/// False from a release until moveFinish, so drags and releases during a tween are ignored.
	/// </summary>
	private bool canSwipe = true;
    /// <summary>
    /// World x of the press; -50000 means no press has been recorded, and OnDrug then does nothing.
    /// </summary>
    private float tapPoint = -50000;
	private float time;
	/// <summary>
	/// Last horizontal drag distance in world units, positive when dragged right; OnFinish uses it
	/// to choose between swipe, snap back and tap.
	/// </summary>
	private float differ;

	private AudioPlayer[] sounds;

	/// <summary>
	/// Awake情報
	/// </summary>
	void Awake()
	{
		// Needs at least two AudioPlayer components on this object: the first plays the tap sound
		// and the second the slide sound.
		sounds = GetComponents<AudioPlayer>();
		sounds[0].clip = tap;
		sounds[1].clip = slide;
		// Shown for any banner whose sprite has not loaded yet or failed to load.
		DummySprite = Resources.Load<Sprite>("Sprite/homebanner_loading");
	}

	/// <summary>
	/// イベント情報を取得してからのイベントバナー生成
	/// </summary>
	/// <param name="events"></param>
	public void Init(SimpleJSON.JSONNode events)
	{
		AllBannerNum = 0;

		// バナーのあるイベントのみを抽出（有効フラグの為）
		var effectiveEvents = new List<SimpleJSON.JSONNode>();
		// An empty event list, or one with no fileName entries, leaves isEnabled false, so Update
		// and every input handler return at once.
		if (events.Count == 0)
		{
			Debug.Log("HomeEventBanner: event is none");
			isEnabled = false;
			return;
		}
		else
		{
			for (int i = 0; i < events.Count; i++)
			{
				// Only events with a banner file are kept, so every later index refers to this
				// filtered list, not to the raw JSON.
				if (!string.IsNullOrEmpty(events[i]["fileName"]))
				{
					effectiveEvents.Add(events[i]);
				}
			}
		}

		AllBannerNum = effectiveEvents.Count;
		if (AllBannerNum == 0)
		{
			Debug.Log("HomeEventBanner: event is none");
			isEnabled = false;
			return;
		}
		leftPos = new Vector2(-objWidth, 0);
		rightPos = new Vector2(objWidth, 0);

		// イベント情報をイベントオブジェクトに詰めていく
		BannerSprites = new Dictionary<int, Sprite>();
		eventTypes = new Dictionary<int, int>();
		eventIDs = new Dictionary<int, int>();

		for (int i = 0; i < AllBannerNum; i++)
		{
			int transitionId = effectiveEvents[i]["transitionId"].AsInt;
			int evType = effectiveEvents[i]["type"].AsInt;
			var filename = effectiveEvents[i]["fileName"];
			int hasDeco = effectiveEvents[i]["is_decoration"].AsInt;

			eventIDs.Add(i, transitionId);
			eventTypes.Add(i, evType);			// Destination

			StartCoroutine(setEventBanner(filename, i));

			//トップバナーの暗転通貨の名前をキャッシュから拝借

			if (evType == 1)
			{
				SceneDataManager.Instance.PlayerData.PointCurrencyName = (string)effectiveEvents[i]["eventImage"];
			}

			if (hasDeco == 1)
			{
				// Requires evType to be at least 1 and within EventNoticeObjs; type 1 maps to
				// element 0.
				EventNoticeObjs[evType - 1].SetActive(true);
			}

		}
		for (int i = 0; i < BANNER_DISPLAY_COUNT; i++)
		{
			BannerObj[i] = BannerImg[i].rectTransform;
		}

		// ＜のオブジェクト生成
		PochiObj = new Image[AllBannerNum];
		for (int i = 0; i < AllBannerNum; i++)
		{
			GameObject po = Instantiate(PochiImg) as GameObject;
			po.transform.SetParent(PochiParent, false);
			PochiObj[i] = po.GetComponent<Image>();
			// The indicator for the banner on display uses PochiSprites[1] and every other one
			// PochiSprites[0]; each banner change swaps the pair.
			if (i == DisplayImgNum)
			{
				PochiObj[i].sprite = PochiSprites[1];
			}
			else
			{
				PochiObj[i].sprite = PochiSprites[0];
			}
			PochiObj[i].gameObject.SetActive(true);
		}

		charaFirstInit();
		isEnabled = true;
	}
	/// <summary>
	/// オブジェクトの初期化
	/// </summary>
	public void ClearHomeBannerWin()
	{
		// Drops the references to inspector assets and loaded sprites. Init, Update and the swipe
		// handlers index these arrays and dictionaries, so none of them should run afterwards.
		debugImg = null;
		for (int i = 0; i < PochiSprites.Length; i++)
		{
			PochiSprites[i] = null;
		}
		PochiSprites = null;
		for (int i = 0; i < BannerImg.Length; i++)
		{
			BannerImg[i] = null;
		}
		BannerImg = null;

		PochiParent = null;
		BannerSprites = null;

		PochiImg = null;
		gachaWindow = null;

		for(int i =0; i < EventNoticeObjs.Length; i++)
		{
			EventNoticeObjs[i] = null;
		}
		EventNoticeObjs = null;

		DummySprite = null;
	}
	/// <summary>
	/// 初期表示
	/// </summary>
	void charaFirstInit()
	{
		// With DisplayObjNum 0, object 0 goes to the centre, object 1 to the right and object 2 to
		// the left.
		BannerObj[DisplayObjNum].anchoredPosition = centerPos;
		BannerObj[getRightObj(DisplayObjNum)].anchoredPosition = rightPos;
		BannerObj[getLeftObj(DisplayObjNum)].anchoredPosition = leftPos;

		setSprite(DisplayObjNum, DisplayImgNum);
	}

    /// <summary>
    /// マウスが乗っていない時の自動切り替えの判定
    /// </summary>
	void Update()
	{
		if (!isEnabled) return;


		if (isAutoSwipe)
		{
			time += Time.deltaTime;
			if ((int)time > swipeTimeInterval)
			{
				time = 0f;
				// The indicator is switched off before leftSwipeChanger advances DisplayImgNum and
				// switched on for the new value afterwards; OnFinish uses the same pattern.
				PochiObj[DisplayImgNum].sprite = PochiSprites[0];
				leftSwipeChanger();
				PochiObj[DisplayImgNum].sprite = PochiSprites[1];
			}
		}
	}

	/// <summary>
	/// スワイプ開始の判定
	/// </summary>
	public void OnSwipe()
	{
		// Auto swipe stops before the isEnabled check, and only moveFinish turns it back on.
		isAutoSwipe = false;
		if (!isEnabled) return;

		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		tapPoint = point.x;
        BannerObj[DisplayObjNum].GetComponent<Image>().DOColor(pressedColor, 0.3f);
    }

    /// <summary>
    /// スワイプ終了の判定
    /// </summary>
	public void OnFinish()
	{
		if (!isEnabled) return;
		if (!canSwipe) return;

		// Blocks further input until moveFinish runs, either when a tween completes or at the end
		// of transitionToID.
		canSwipe = false;
        BannerObj[DisplayObjNum].GetComponent<Image>().DOColor(normalColor, 0.3f);
		// A release is classified by drag distance: beyond 50 it changes banner, under 5 it counts
		// as a tap, and in between the images animate back. For example, differ 30 snaps back and
		// -60 advances to the next banner.
		if (Mathf.Abs(differ) > 50)
		{
			sounds[1].AudioPlay();
			PochiObj[DisplayImgNum].sprite = PochiSprites[0];
			// Dragging right reveals the previous banner; dragging left reveals the next one.
			if (differ > 0)
			{
				rightSwipeChanger();
			}
			else
			{
				leftSwipeChanger();
			}
			PochiObj[DisplayImgNum].sprite = PochiSprites[1];
		}
		else if (Mathf.Abs(differ) < 5)
		{
			transitionToID(DisplayImgNum);
		}
		else
		{
			// Snap back only needs to move the neighbour that was dragged into view, which is the
			// left one when differ is positive.
			BannerObj[DisplayObjNum].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
			if (differ > 0)
			{
				BannerObj[getLeftObj(DisplayObjNum)].DOAnchorPos(leftPos, 0.5f);
			}
			else
			{
				BannerObj[getRightObj(DisplayObjNum)].DOAnchorPos(rightPos, 0.5f);
			}
		}

		// Resetting both values makes OnDrug wait for a new press.
		differ = 0;
		tapPoint = -50000;
	}
	/// <summary>
	/// スワイプ中の判定
	/// </summary>
	public void OnDrug()
	{
		if (!isEnabled) return;

		if (!canSwipe) return;
		if (tapPoint == -50000) return;

		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		var afterPoint = point.x;
		var differPoint = afterPoint - tapPoint;
		differ = differPoint;

		// A drag beyond 100 releases on its own, so one continuous drag changes the banner at most
		// once.
		if (Mathf.Abs(differPoint) > 100)
		{
			OnFinish();
			return;
		}

		BannerObj[DisplayObjNum].transform.localPosition = new Vector3(differPoint + centerPos.x, 0, 0);
		float posx = BannerObj[DisplayObjNum].anchoredPosition.x;

		if (differ > 0)
		{
			BannerObj[getLeftObj(DisplayObjNum)].anchoredPosition = (new Vector2(posx - objWidth, 0));
		}
		else
		{
			BannerObj[getRightObj(DisplayObjNum)].anchoredPosition = (new Vector2(posx + objWidth, 0));
		}

	}

	/// <summary>
	/// 右スワイプの判定
	/// </summary>
	void rightSwipeChanger()
	{
		if (!isEnabled) return;

		// The centre slides right, the left neighbour slides to the centre, and the right
		// neighbour jumps to the left slot for reuse. Example: with DisplayObjNum 0, object 2
		// moves to the centre, object 1 jumps left, and DisplayObjNum becomes 2.
		BannerObj[DisplayObjNum].DOAnchorPos(rightPos, 0.5f);
		BannerObj[getLeftObj(DisplayObjNum)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
		BannerObj[getRightObj(DisplayObjNum)].anchoredPosition = leftPos;

		DisplayObjNum = getLeftObj(DisplayObjNum);
		DisplayImgNum = getLeftBannerNum(DisplayImgNum);
	}
	/// <summary>
	/// 左スワイプの判定
	/// </summary>
	void leftSwipeChanger()
	{
		if (!isEnabled) return;

		// Mirror of rightSwipeChanger: the right neighbour moves to the centre and the old left
		// neighbour is recycled to the right slot.
		BannerObj[DisplayObjNum].DOAnchorPos(leftPos, 0.5f);
		BannerObj[getRightObj(DisplayObjNum)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
		BannerObj[getLeftObj(DisplayObjNum)].anchoredPosition = rightPos;

		DisplayObjNum = getRightObj(DisplayObjNum);
		DisplayImgNum = getRightBannerNum(DisplayImgNum);
	}

	/// <summary>
	/// 終了時処理
	/// </summary>
	void moveFinish()
	{
		// Runs on tween completion and after a tap. It restores auto swipe and input, then
		// repaints all three Images around the new centre, which also fills the recycled Image.
		isAutoSwipe = true;
		time = 0;
		canSwipe = true;
		setSprite(DisplayObjNum, DisplayImgNum);
		// Also clears any offset a drag left on the neighbours.
		BannerObj[getLeftObj(DisplayObjNum)].anchoredPosition = leftPos;
		BannerObj[getRightObj(DisplayObjNum)].anchoredPosition = rightPos;
	}

	/// <summary>
	/// Spriteを設定
	/// </summary>
	/// <param name="objNum"></param>
	/// <param name="id"></param>
	void setSprite(int objNum,int id)
	{
		// The centre gets banner id, and the neighbours get the wrapped next and previous banners.
		// With 4 banners and id 0, right shows 1 and left shows 3; with one banner all three show
		// banner 0.
		BannerImg[objNum].sprite = getBannerSprite(id);
		BannerImg[getRightObj(objNum)].sprite = getBannerSprite(getRightBannerNum(id));
		BannerImg[getLeftObj(objNum)].sprite = getBannerSprite(getLeftBannerNum(id));
	}

	/// <summary>
	/// バナー画像を取得
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	Sprite getBannerSprite(int id)
	{
		if (BannerSprites.ContainsKey(id)) return BannerSprites[id];

		return DummySprite;
	}
	/// <summary>
	/// Ring helpers over the three Images: right of 2 is 0, and left of 0 is 2.
	/// </summary>
	int getRightObj(int num)
	{
		if (num + 1 >= BANNER_DISPLAY_COUNT)
		{
			return 0;
		}
		return num + 1;
	}
	int getLeftObj(int num)
	{
		if (num - 1 < 0)
		{
			return BANNER_DISPLAY_COUNT -1;
		}
		return num - 1;
	}
	/// <summary>
	/// These two wrap over the banner count: right of the last banner is 0, and left of 0 is
	/// AllBannerNum - 1.
	/// </summary>
	int getRightBannerNum(int num)
	{
		if (num + 1 >= AllBannerNum)
		{
			return 0;
		}
		return num + 1;
	}
	int getLeftBannerNum(int num)
	{
		if (num - 1 < 0)
		{
			return AllBannerNum -1;
		}
		return num - 1;
	}

    /// <summary>
    /// 引数に合わせて飛ぶ先をきめる
    /// </summary>
    /// <param name="displayImg"></param>
	void transitionToID(int displayImg)
	{
		sounds[0].AudioPlay();
		// Types 1, 2 and 3 open the world map, the gacha window and the story selection; any other
		// type only plays the sound.
		int destination = eventTypes[displayImg];
		int destid = eventIDs[displayImg];

		switch (destination)
		{
			case 1:
				GoMap(destid);
				break;
			case 2:
				GoGacha(destid);
				break;
			case 3:
				GoStory(destid);
				break;
			default:
				break;
		}

		// A tap starts no tween whose completion would call moveFinish, so input and auto swipe
		// are restored here.
		moveFinish();
	}
	public void GoMap(int id)
	{
		Debug.Log("Mapへ: " + id);

		// The map id goes into shared scene data before the scene load.
		SceneDataManager.Instance.StageData.MapId = id;
		SceneLoadManager.Instance.LoadNextScene(SceneState.WorldMap);
	}
	public void GoGacha(int id)
	{
		Debug.Log("Gachaへ: " + id);

		gachaWindow.GetComponent<GachaSelectWindow>().SetWindow_Active(id);
	}
	public void GoStory(int id)
	{
		Debug.Log("Storyへ: " + id);

		SubstoryDataSender.characterIsSpecified = true;		//キャラ指定のお話を遊ぶからキャラ指定をtrueに
		SubstoryDataSender.characterId = id;
		SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Normal;		//ホームからだからノーマル

		// The character id is also saved under substoryCharacterID in PlayerPrefs.
		PlayerPrefs.SetInt("substoryCharacterID", id);

		HomeSceneManager.manager._GoScenarioSelectScene();
	}
	/// <summary>
	/// バナーの読み込みが終わってから実行
	/// </summary>
	/// <param name="filename"></param>
	/// <param name="idx">端末の何枚目まで読み込んだか</param>
	/// <returns></returns>
	private IEnumerator setEventBanner(string filename, int idx)
	{
		// The banner is read as an asset bundle from the local cache directory through a file URL
		// built from CachePath and the event's fileName.
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
		{
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				AssetBundle bundle = www.assetBundle;

				if (bundle != null)
				{
					Debug.Log(idx);
					// The sprite inside the bundle is looked up under the fileName plus .png.
					BannerSprites.Add(idx, bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename)));
					// Repaints the three Images as if object 0 were centred on banner 0, which is
					// the layout right after Init.
					setSprite(0, 0);
					// Unload(false) releases the bundle but keeps the sprite already loaded from
					// it.
					bundle.Unload(false);
				}
			}
			else
			{
				// On an error the dummy is stored. With no error but no bundle nothing is stored,
				// and getBannerSprite still returns the dummy.
				BannerSprites.Add(idx, DummySprite);
				Debug.LogError("HomeEventBanner: Fail to Load:" + filename);
			}
		}
	}
}
