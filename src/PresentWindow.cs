/*
 * A gift-box window that merges a message list and a present list, fetched by two sequential
 * posts, into presentinfo. It builds one row per entry and keeps an unclaimed-count badge and the
 * claim-all button in step with that list. Claims go either through _nowInfo, the row last opened
 * in detail, or through ReceiveALLAPIs, which waits on flags raised by its two response callbacks.
 * Claimed items that have a type and a count appear as boxes in ReceivedWindow. isTap works as a
 * claim lock: each claim entry point sets it, and the coroutine that finishes or aborts the claim
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DataManager;
using LitJson;
using torretroLib;
using multi;
using utage;

public class PresentWindow : MonoBehaviour 
{
	public GameObject Curtain;
	public GameObject PresentWin;
	public GameObject PresentElementObj;
	public Transform ContentTransform;
	public WindowAnimation ReceivedWindow;
	public Image DetailWindow_Image;
	public Text DetailWindow_Text;
    public Text DetailWindow_Title;
	public ButtonAnimation DetailReceiveButton;
	public GameObject NoticeButton;
	public Text NoticeNumText;
    public WindowAnimation winAnim;
    public ButtonAnimation ReceiveButton;
    public Transform PresentBoxParent;
    public GameObject PresentBox;

    /// <summary>
    /// Filled by messageAPI and presentAPI; cleared on every open and after a claim-all.
    /// </summary>
    public List<PresentInfo> presentinfo = new List<PresentInfo>();

    /// <summary>
    /// Serialized by JsonMapper as the params for a single present claim, with the uuid wrapped in
    /// a one-element array.
    /// </summary>
    class sendobj
    {
        public int isAll;
        public int[] uuid = new int[1];
    }

	/// <summary>
	/// The row whose details are showing; PresentReceive claims it and ReceiveIndividualAPI reads
	/// it when the response arrives.
	/// </summary>
	presentDetailInfo _nowInfo;
	bool isTap = false;
	bool manageGet = false;
	bool presentGet = false;
	/// <summary>
	/// A gray tint applied to the buttons of claimed rows.
	/// </summary>
	Color isPresentCol = new Color(0.5f, 0.5f, 0.5f, 1f);

    [System.NonSerialized]
    public string uid;
    [System.NonSerialized]
    public bool phase2 = false;

    void Awake()
    {
        winAnim.Init();
    }
		
    /// <summary>
    /// Resets the list and the ReceivedWindow close listeners, then fetches with first=0 so that
    /// the rows are rebuilt; the fetch runs while the open animation plays.
    /// </summary>
    public void SetWindow_Active()
    {
        presentinfo.Clear();
        winAnim.gameObject.SetActive(false);
		Curtain.SetActive(true);
        ReceivedWindow.gameObject.SetActive(false);
        ReceivedWindow.closeFinish.RemoveAllListeners();

        StartCoroutine(waitAPIs(0));

        winAnim.Init();
        winAnim.WindowOpenAnimation();
    }

    public void SetWindow_InActive()
    {
        deleteAllElement();
		// During a claim, _nowInfo is kept so the pending response callback can still read it.
		if (!isTap) {
			_nowInfo = null;
		}
        winAnim.WindowCloseAnimation();
    }
		
    public void SetDetailWindow_Active(presentDetailInfo detailInfo)
    {
        DetailWindow_Title.text = detailInfo.info.Title;
		DetailWindow_Text.text = detailInfo.info.Desc;
		_nowInfo = detailInfo;
		// An isPresent value of 1 marks the entry as already claimed, which disables the receive
		// button in the detail view.
		if (detailInfo.info.isPresent == 1) {
			DetailReceiveButton.ButtonDisable ();
		} else {
			DetailReceiveButton.ButtonEnabled ();
		}
    }

	public void ALLPresentReceive() {
		if (isTap) {
			return;
		}
		isTap = true;
        // Blocks input on the window while claim-all runs; abortReceiveAll turns it back on after
        // an error.
        winAnim.GetComponent<CanvasGroup>().interactable = false;
        StartCoroutine(ReceiveALLAPIs ());
		_nowInfo = null;
	}

    public void PresentReceive()
    {
		if (_nowInfo == null) {
			return;
		}
		if (isTap) {
			return;
		}
		isTap = true;
        ReceivedWindow.closeFinish.RemoveAllListeners();

		// InfoType 0 rows are grayed and stay in the list; other rows are removed from presentinfo
		// and destroyed, while the coroutine keeps its own reference to the info.
		if (_nowInfo.info.InfoType == 0 ) {
			_nowInfo.transform.FindChild("Button").GetComponent<Image>().color = isPresentCol;
            StartCoroutine (ReceiveIndividualAPIs (0, _nowInfo.info));
		} else {
			presentinfo.Remove (_nowInfo.info);
			StartCoroutine (ReceiveIndividualAPIs (1, _nowInfo.info));
			DestroyImmediate (_nowInfo.gameObject);
		}
    }

	/// <summary>
	/// Refreshes only the badge: with first=1, waitAPIs skips rebuilding the rows.
	/// </summary>
	public void SetNoticeNum_Begin() {
        phase2 = false;
        StartCoroutine (waitAPIs (1));
	}

    void setPresentWindow()
    {
        deleteAllElement();
        // Rows follow presentinfo order; each one is a copy of the PresentElementObj template, and
        // claimed entries start out grayed.
        for(int i =0;i<presentinfo.Count;i++)
        {
            GameObject element = Instantiate(PresentElementObj);
            element.SetActive(true);
            element.transform.SetParent(ContentTransform, false);
            element.GetComponent<presentDetailInfo>().info = presentinfo[i];
            element.transform.FindChild("Button/Title").GetComponent<Text>().text = presentinfo[i].Title;
			element.transform.FindChild ("Button/Date").GetComponent<Text>().text = presentinfo[i].S_Time;
			if (presentinfo[i].isPresent == 1) {
				element.transform.FindChild ("Button").GetComponent<Image>().color = isPresentCol;
			}
        }
        PresentWin.SetActive(true);
    }

    void deleteAllElement()
    {
        foreach (Transform child in ContentTransform)
        {
            // Unity names instantiated copies with a "(Clone)" suffix, so the name test removes
            // rows and keeps the template if it sits under the content.
            if (child.name != PresentElementObj.name)
            {
                Destroy(child.gameObject);
            }
        }
    }

		void setNoticeButtonFromAPI(int first) {
			int num = 0;
			foreach(PresentInfo info in presentinfo)
			{
				// isPresent values of 0 and -1 both count as unclaimed; for entries with 1, 0 and
				// -1 the badge shows 2.
				if(info.isPresent==0||info.isPresent==-1)
				{
					num++;
				}
			}
			// With nothing to claim, the badge hides and the claim-all button is disabled.
			if (num == 0) {
				NoticeButton.SetActive (false);
				ReceiveButton.ButtonDisable ();
			} else {
				NoticeButton.SetActive (true);
				NoticeNumText.text = num.ToString ();
				ReceiveButton.ButtonEnabled ();
			}
		}

    IEnumerator waitAPIs(int first)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", uid);
        JsonData jsonParams = new JsonData();
        jsonParams[""] = "";
        form.AddField("params", jsonParams.ToJson());

        // Messages are fetched before presents because messageAPI sorts the list, and presentAPI
        // then prepends each present; presents therefore end up on top, above the messages in
        // descending UUID order.
        yield return StartCoroutine(NetworkManager.Post(messageAPI, form, "manageListAPI", 0));

        yield return StartCoroutine(NetworkManager.Post(presentAPI, form, "presentListAPI", 0));

        if (first != 1)
        {
            setPresentWindow();
        }

        setNoticeButtonFromAPI(first);
        phase2 = true;
    }

    void presentAPI(SimpleJSON.JSONNode data)
    {
        // On an API error the list is left unchanged.
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, "", "")) { return; }

        for (int n = 0; n < data["presentList"].Count; n++)
        {
            // Inserting at index 0 reverses the server order: presents [a, b] become [b, a] at the
            // head of the list.
            presentinfo.Insert(0, new PresentInfo(data["presentList"][n],1));
        }

        Debug.Log("Home: PresentAPI: List:" + data.ToString());
    }

    void messageAPI(SimpleJSON.JSONNode data)
    {
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, "", "")) { return; }

        for (int n = 0; n < data["manageList"].Count; n++)
        {
            presentinfo.Add(new PresentInfo(data["manageList"][n],0));
        }
        presentinfo.Sort((PresentInfo a,PresentInfo b) =>{
            // Sorts by descending UUID; 3, 7, 5 becomes 7, 5, 3.
            return b.UUID - a.UUID;
        });
        Debug.Log("Home: MessageAPI: List:" + data.ToString());
    }

	/// <summary>
	/// Entries with UUID -1 skip the request and only release the lock. A message claim sends uuid
	/// as a single number, while a present claim sends it as an array through sendobj.
	/// </summary>
	IEnumerator ReceiveIndividualAPIs(int infotype, PresentInfo _info) {
		if (_info.UUID == -1) {
			isTap = false;
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		if (infotype == 0) {
			JsonData jsonParams = new JsonData ();
			jsonParams ["uuid"] = _info.UUID;
			jsonParams ["isAll"] = 0;
			form.AddField ("params", jsonParams.ToJson ());
			yield return StartCoroutine (NetworkManager.Post (ReceiveIndividualAPI, form, "manageGetAPI", 0));
		} else {
			sendobj obj = new sendobj ();
			obj.uuid [0] = _info.UUID;
			obj.isAll = 0;
			form.AddField ("params", JsonMapper.ToJson (obj));
			yield return StartCoroutine(NetworkManager.Post (ReceiveIndividualAPI, form, "presentGetAPI", 0));
		}
		isTap = false;
	}

    IEnumerator ReceiveALLAPIs()
    {
		manageGet = false;
		presentGet = false;
        // When ReceivedWindow finishes closing, the whole gift window closes too.
        ReceivedWindow.closeFinish.AddListener(SetWindow_InActive);
        // Each claim-all step waits on the flag set by its callback; an API error stops the
        // sequence and releases the tap lock.
        yield return StartCoroutine(NetworkManager.Post(messageReceiveAPI, HomeUtil.ManageGetAllForm, "manageGetAPI", 0));
		// After the message post, the coroutine waits at least one second and then until
		// messageReceiveAPI sets manageGet.
		yield return new WaitForSeconds (1.0f);
		while (!manageGet) {
			yield return null;
		}
        yield return StartCoroutine(NetworkManager.Post(presentReceiveAPI, HomeUtil.PresentGetAllForm, "presentGetAPI", 0));
		while (!presentGet) {
			yield return null;
		}
        // Boxes are built from the full list before it is cleared, so the claimed items can still
        // be shown.
        yield return StartCoroutine(setPresentReceiveBox(presentinfo));
        presentinfo.Clear();
		setNoticeButtonFromAPI (0);
		isTap = false;
    }

    void abortReceiveAll()
    {
        // StopAllCoroutines stops every coroutine on this component, including the claim-all
        // sequence that is waiting on a flag.
        StopAllCoroutines();
        ReceivedWindow.closeFinish.RemoveAllListeners();
        winAnim.GetComponent<CanvasGroup>().interactable = true;
        isTap = false;
    }

    void messageReceiveAPI(SimpleJSON.JSONNode data)
    {
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, "", "")) { abortReceiveAll(); return; }

        Debug.Log("Home : MessageAPI: Receive:" + data.ToString());
        // The player's crystal and evi balances are replaced with the totals returned by the
        // server.
        SceneDataManager.Instance.PlayerData.CurCrystal = data["player"]["crystal"].AsInt;
        SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
		manageGet = true;
    }

    void presentReceiveAPI(SimpleJSON.JSONNode data)
    {
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, "", "")) { abortReceiveAll(); return; }

        Debug.Log("Home : PresentAPI: Receive:" + data.ToString());
        SceneDataManager.Instance.PlayerData.CurCrystal = data["player"]["crystal"].AsInt;
        SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
        SceneDataManager.Instance.PlayerData.CurHeart = data["player"]["heart"].AsInt;
		presentGet = true;
    }

    void ReceiveIndividualAPI(SimpleJSON.JSONNode data)
    {
		// On an error the method returns early, leaving _nowInfo set.
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, "", "")) { return; }

        Debug.Log(_nowInfo.info.PresentType+" "+_nowInfo.info.Count+" "+_nowInfo.info.isPresent);

        // A PresentType of 0 carries no item, so it is only marked claimed; any other type opens
        // the box display for that single entry.
        if (_nowInfo.info.PresentType != 0) 
        {
            List<PresentInfo> individualInfo = new List<PresentInfo>();
            individualInfo.Clear();
            individualInfo.Add(_nowInfo.info);

            StartCoroutine(setPresentReceiveBox(individualInfo));
        }
        else
        {
            _nowInfo.info.isPresent = 1;
        }
        SceneDataManager.Instance.PlayerData.CurCrystal = data["player"]["crystal"].AsInt;
		SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
        SceneDataManager.Instance.PlayerData.CurHeart = data["player"]["heart"].AsInt;
        // The badge is recounted after the balances are updated and _nowInfo is cleared.
        setNoticeButtonFromAPI(0);

		_nowInfo = null;
    }

    /// <summary>
    /// Builds one box for each unclaimed entry that has a type and a nonzero count, and marks
    /// InfoType 0 entries in presentinfo as claimed. Entries already claimed are skipped. If no box
    /// was built, it invokes closeFinish directly, so a claim-all still closes the gift window.
    /// </summary>
    IEnumerator setPresentReceiveBox(List<PresentInfo> presentInfos)
    {
        CardDataManager cardData = SceneDataManager.Instance.CardData;
        int count = 0;
        for (int i = 0; i < presentInfos.Count; i++)
        {
            PresentInfo info = presentInfos[i];
            Debug.Log(info.isPresent);
            if (info.isPresent == 1)
            {
                continue;
            }
            // Entries without an item type or with a zero count get no box, but a message entry
            // among them is still marked claimed.
            if (info.PresentType == 0 || info.Count == 0)
            {
                if (info.InfoType == 0)
                {
                    // The entry is looked up in presentinfo by reference.
                    int x = presentinfo.IndexOf(info);
                    presentinfo[x].isPresent = 1;
                }
            }
            else
            {
                GameObject presentBox = Instantiate(PresentBox);
                presentBox.transform.SetParent(PresentBoxParent, false);
                presentBox.SetActive(true);
                count++;
                Image img = presentBox.transform.FindChild("Icon").GetComponent<Image>();
                Text presentTxt = presentBox.transform.FindChild("TextArea/Present").GetComponent<Text>();
                Text numTxt = presentBox.transform.FindChild("TextArea/Num").GetComponent<Text>();
                numTxt.text = info.Count.ToString();

                switch (info.PresentType)
                {
                            // Types 1 and 5 load their icon from a cached bundle, show the entry's
                            // own name and use the counter 枚; types 2, 3 and 4 use built-in icons.
                            case 1:
                            case 5:
                                img.gameObject.SetActive(false);
                                yield return StartCoroutine(setPresentImg(info.FileName, img));
                                presentTxt.text = info.JpnName;
                                presentBox.transform.FindChild("TextArea/Ko").GetComponent<Text>().text = "枚";
                                break;
                            case 2:
                                img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/eviIcon");
                                presentTxt.text = "エビ";
                                break;
                            case 3:
                                img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/crystalIcon");
                                presentTxt.text = "クリスタル";
                                break;
                            case 4:
                                img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/heartIcon");
                                presentTxt.text = "ハート";
                                break;
                    }

                    // Types not handled by the switch, or a failed load, fall back to the loading
                    // icon.
                    if (img.sprite == null)
                    {
                        img.sprite = Resources.Load<Sprite>("Sprite/icons_loading");
                    }
                    if (info.InfoType == 0)
                    {
                        int x = presentinfo.IndexOf(info);
                        presentinfo[x].isPresent = 1;
                    }
            }
        }
        Debug.Log(count); 
        if (count == 0)
        {
            // Invoking closeFinish with no boxes skips the received window and runs its listeners
            // at once.
            ReceivedWindow.closeFinish.Invoke();
            yield break;
        }
        
        ReceivedWindow.Init();
        ReceivedWindow.WindowOpenAnimation();

        yield return null;
    }

    /// <summary>
    /// Closes the received window and destroys the box copies, keeping the template by name.
    /// </summary>
    public void PresentBoxReceive()
    {
        ReceivedWindow.WindowCloseAnimation();
        foreach (Transform child in PresentBoxParent)
        {
            if (!child.name.Equals(PresentBox.name))
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// The image stays hidden until its sprite has loaded; if the bundle is missing, the loading
    /// icon is used instead.
    /// </summary>
    IEnumerator setPresentImg(string filename, Image img)
    {
        using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                img.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
                img.gameObject.SetActive(true);
                bundle.Unload(false);
            }
            else
            {
                Debug.LogError("PresentWindow: Fail to Load: " + filename);
                img.sprite = Resources.Load<Sprite>("Sprite/icons_loading");
            }
        }
    }
}
