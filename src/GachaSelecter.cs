/*
 * Shows a JSON list of gacha entries as a carousel of three panels. Init reverses the list, picks
 * the starting entry and starts InitCo. On the first run InitCo loads each banner from a cached
 * AssetBundle, then places the panels at left, center and right. Pointer input goes through
 * OnSwipe (press), OnDrug (drag) and OnFinish (release), and tab buttons go through changeGacha;
 * both paths end in rightSwipeChanger or leftSwipeChanger. Those tween the panels, step the panel
 * and entry indices and refill all three panels. canSwipe and the buttons stay off until
 * moveFinish runs, and all input is ignored until InitCo sets isGachaLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torretroLib;
using DG.Tweening;
using multi;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
public class GachaSelecter : MonoBehaviour
{

    /// <summary>
    /// Filled from the first three Panels in InitCo. Index DisplayObjNum is the center panel, and
    /// its neighbors wrap around 0..2 through getLeftObj and getRightObj.
    /// </summary>
    private UnityEngine.RectTransform[] GachaObj = new UnityEngine.RectTransform[3];
    public UnityEngine.GameObject[] Panels;
    public UnityEngine.UI.Button[] Buttons;

    [Header("画像関連  0:OFF, 1:ON")]
    public Image GachaWindow;
    public Sprite[] WindowSprite;

    [Header("currency")]
    public Sprite[] currency;

    [Header("GachaDetail")]
    public GachaDetailWin gachaDetailWindow;

    /// <summary>
    /// The side panels sit one body width to either side of center.
    /// </summary>
    private const float objWidth = 942;//x-width of body
    /// <summary>
    /// Thresholds on differ, the world-space x distance from the press to the pointer. On release,
    /// over 20 is a swipe, under 5 is a tap and anything between snaps back. A drag past 50
    /// (tapoutget) ends the gesture at once.
    /// </summary>
    private const float differChange = 20;//changing differ
    private const float differNoMove = 5; //differ do not move
    private const float tapoutget = 50; //tapout area
    private Vector2 centerPos = new Vector2(0.0f, 0.0f);
    private Vector2 rightPos = new Vector2(objWidth, 0.0f);
    private Vector2 leftPos = new Vector2(-objWidth, 0.0f);

    private Color pressedColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    private Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private bool isGachaLoad = false;

    private class GachaData
    {
        public int id;
        public int type;
        public int tab;
        public UnityEngine.Sprite Banner = null;
        public string Detail;

        public int price1;
        public int price10;

        public GachaData(int t,int p1,int p10,int ta,int i)
        {
            this.type = t;
            this.price1 = p1;
            this.price10 = p10;
            this.tab = ta;
            this.id = i;
        }
        public Sprite BannerSprite
        {
            get { return Banner; }
            set { Banner = value; }
        }
        public string DetailURL
        {
            get { return Detail; }
            set { Detail = value; }
        }
        public bool isDetail
        {
            // True only when a detail path was given; only then does a press dim the banner and a
            // tap open the web view.
            get { return !string.IsNullOrEmpty(DetailURL); }
        }
    };

    [NonSerialized]
    public int gachaNum = 2;
    [NonSerialized]
    public int gachaSelected = 1;
    /// <summary>
    /// Held in reverse JSON order: Gacha[gachaNum - 1 - i] is data[i].
    /// </summary>
    private GachaData[] Gacha;
    private int DisplayObjNum = 0;

    private UnityEngine.Sprite[] bannerCache;
    private UnityEngine.Sprite[] detailCache;

    [SerializeField]
    private GachaWebViewWin gachaWebView;

    //Swipe
    private bool canSwipe = true;
    /// <summary>
    /// -50000 means no press is recorded. OnDrug ignores drags while it holds, and OnFinish and
    /// changeGacha put it back.
    /// </summary>
    private float tapPoint = -50000.0f;
    private float differ = 0.0f;

    /// <summary>
    /// Set after the first InitCo; later runs take sprites from bannerCache instead of opening
    /// bundles.
    /// </summary>
    private bool isBundleLoaded = false;

    // GachaInfo.csで使い終わったスプライトを解放
    public void ClearGachaSelecter()
    {
        // Drops the cached sprites and the serialized Panels, Buttons, WindowSprite and currency
        // arrays so they can be reclaimed. Any method that indexes these arrays fails once this
        // has run.
        if(bannerCache != null)
        {
            for(int i=0; i < bannerCache.Length; ++i)
            {
                bannerCache[i] = null;
            }            
        }
        bannerCache = null;
        if(detailCache != null)
        {
            for (int i=0; i < detailCache.Length; ++i)
            {
                detailCache[i] = null;
            }
        }
        detailCache = null;
        Gacha = null;
        for (int i = 0; i < WindowSprite.Length; ++i)
        {
            WindowSprite[i] = null;
        }
        WindowSprite = null;
        for (int i = 0; i < currency.Length; ++i)
        {
            currency[i] = null;
        }
        currency = null;
        for(int i=0; i < Buttons.Length; ++i)
        {
            Buttons[i] = null;
        }
        Buttons = null;
        for(int i=0; i < Panels.Length; ++i)
        {
            Panels[i] = null;
        }
        Panels = null;
        GachaWindow = null;
    }

    private void Awake()
    {
        // Needs at least three Panels. They stay hidden until InitCo has filled them.
        for(int i = 0; i < 3; ++i)
        {
            Panels[i].SetActive(false);
        }
    }
    //Active
    public void Init(JSONNode data,int selectedId)
    {

        gachaNum = data.Count;
        gachaSelected = 0;
        // Mirrors the matched position to fit the reversed Gacha array: with 3 entries and
        // selectedId at data[0], gachaSelected becomes 2. With no match it stays 0, the last JSON
        // entry.
        for(int i = 0; i < gachaNum; ++i)
        {
            if (selectedId == data[i]["id"].AsInt)
            {
                gachaSelected = gachaNum - 1 - i;
            }
        }

        this.Gacha = new GachaData[gachaNum];
        // Returns before loading ends; input stays ignored until InitCo finishes.
        StartCoroutine(InitCo(data));
    }

    IEnumerator InitCo(JSONNode data)
    {
        
        for (int i = 0; i < gachaNum; ++i)
        {
            int id = data[i]["id"].AsInt;
            int type = data[i]["type"].AsInt;
            JSONNode filename = data[i]["fileName"];
            JSONNode gachadetail = data[i]["detail"];
            JSONNode price1 = data[i]["price1"];
            JSONNode price10 = data[i]["price10"];
            int tab = data[i]["tab"].AsInt;
            // int.Parse reads the node's string form and throws if a price is missing or not an
            // integer.
            this.Gacha[gachaNum - 1 - i] = new GachaData(type, int.Parse(price1),int.Parse(price10),tab, id);
            this.Gacha[gachaNum - 1 - i].Detail = gachadetail;

            // The first run sizes the caches to this list and waits for each banner in turn. Later
            // runs read bannerCache at the same index, so they rely on the same count and order of
            // entries.
            if(!isBundleLoaded)
            {
                if(bannerCache == null)
                {
                    bannerCache = new Sprite[gachaNum];
                }
                if(detailCache == null)
                {
                    detailCache = new Sprite[gachaNum];
                }
                yield return StartCoroutine(setGachaBanner(filename, gachaNum - 1 - i));
            }
            else
            {
                this.Gacha[gachaNum - 1 -i].BannerSprite = bannerCache[gachaNum - 1 - i];
            }
        }
        for(int i = 0; i < 3; ++i)
        {
            GachaObj[i] = this.Panels[i].GetComponent<RectTransform>();
        }
        this.DisplayObjNum = 0;
        // Initial layout: panel 0 at center, panel 1 at right, panel 2 at left.
        this.GachaObj[DisplayObjNum].anchoredPosition = centerPos;
        this.GachaObj[getRightObj(DisplayObjNum)].anchoredPosition = rightPos;
        this.GachaObj[getLeftObj(DisplayObjNum)].anchoredPosition = leftPos;
        setGachaData(this.GachaObj[DisplayObjNum], Gacha[gachaSelected]);

        setGachaLRObj();

        setTypeImage();

        for (int i = 0; i < 3; ++i)
        {
            Panels[i].SetActive(true);
        }

        isBundleLoaded = true;
        isGachaLoad = true;
        
    }

    private int gachaType2OBject(int type)
    {
        int num = 0;
        // Maps a tab or currency type to a sprite index: 1 to 1, 2 to 0, 3 to 2, and any other
        // value to 0. WindowSprite is indexed by tab and currency by type.
        switch(type)
        {
            case 1:
                num = 1;
                break;
            case 2:
                num = 0;
                break;
            case 3:
                num = 2;
                break;
        }
        return num;
    }


    public void OnSwipe()
    {
        if (!isGachaLoad)
        {

            return;
        }
        Vector3 pp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Records the press x as the drag origin for OnDrug and OnFinish.
        tapPoint = pp.x;

        if (Gacha[gachaSelected].isDetail && canSwipe)
        {
            GachaObj[DisplayObjNum].transform.FindChild("Banner").GetComponent<Image>().DOColor(pressedColor, 0.3f);
        }
    }
    public void OnFinish()
    {
        if (!canSwipe || !isGachaLoad)
        {
            
            return;
        }
        // Stays false until moveFinish runs, either when the tween completes or directly from
        // showGachaDetail.
        canSwipe = false;
        GachaObj[DisplayObjNum].transform.FindChild("Banner").GetComponent<Image>().DOColor(normalColor, 0.3f);

        // Example: differ 30 swipes right to the previous entry (getLeftNum), -30 swipes left to
        // the next one, -3 is a tap, and 12 snaps back. Exactly 20 or exactly 5 also snap back.
        if ( Mathf.Abs(differ) > differChange )
        {
            if (differ > 0.0f)
            {
                rightSwipeChanger();
            }
            else
            {
                leftSwipeChanger();
            }
        }
        else if (Mathf.Abs(differ) < differNoMove)
        {
            showGachaDetail();
            
        }
        else
        {
            GachaObj[DisplayObjNum].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
        }
        // Cleared so the next drag needs a fresh press.
        differ = 0.0f;
        tapPoint = -50000.0f;
    }
    public void OnDrug()
    {
        if (!canSwipe || !isGachaLoad)
        {
            
            return;
        }
        if (tapPoint == -50000.0f)
        {
            return;
        }
        Vector3 pp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float drugPoint = pp.x;
        float differPoint = (drugPoint - tapPoint);
        differ = differPoint;
        // 50 is above the swipe threshold of 20, so a gesture cut off here always swipes.
        if (Math.Abs(differPoint) > tapoutget)
        {
            OnFinish();
            return;
        }
        // Only the center panel follows the pointer, on x alone.
        this.GachaObj[DisplayObjNum].transform.localPosition = new Vector3(differPoint, 0.0f, 0.0f);
    }

    public void changeGacha(int id)
    {
        if (!this.canSwipe)
        {
            return;
        }
        if (id == this.Gacha[gachaSelected].tab)
        {
            return;
        }
        // Tab 3 has no entry when only two exist.
        if(id==3 && gachaNum == 2)
        {
           
            return;
        }
        // A tab moves the carousel one step only if it belongs to the right or left neighbor. With
        // more than three entries, a farther tab does nothing.
        if (id== this.Gacha[getRightNum(gachaSelected)].tab)
        {
            leftSwipeChanger();
        }
        else if(id== this.Gacha[getLeftNum(gachaSelected)].tab)
        {
            rightSwipeChanger();
        }
        else
        {
            return;
        }
        // Both buttons and swiping stay off until the tween completes and calls moveFinish.
        setButtonsActive(false);
        this.canSwipe = false;
        differ = 0.0f;
        tapPoint = -50000.0f;
    }

    private void setButtonsActive(bool isActive)
    {
        for (int i = 0; i < 3; ++i)
        {
            Buttons[i].interactable = isActive;
        }
    }

    private void rightSwipeChanger()
    {
        this.GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.slide);
        // The right panel jumps to the left slot first, the old center slides right and the old
        // left slides to center. Both indices then step left, e.g. DisplayObjNum 0 becomes 2 and
        // gachaSelected 0 becomes gachaNum - 1.
        this.GachaObj[getRightObj(DisplayObjNum)].anchoredPosition = leftPos;
        GachaObj[DisplayObjNum].DOAnchorPos(rightPos,0.5f);
        // Only this tween calls moveFinish; both tweens last 0.5 s.
        GachaObj[getLeftObj(DisplayObjNum)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);

        gachaSelected = getLeftNum(gachaSelected);
        DisplayObjNum = getLeftObj(DisplayObjNum);

        setGachaLRObj();

        setTypeImage();
    }
    private void leftSwipeChanger()
    {
        this.GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.slide);
        // Mirror of rightSwipeChanger: the left panel jumps to the right slot and both indices
        // step right.
        GachaObj[DisplayObjNum].DOAnchorPos(leftPos, 0.5f);
        this.GachaObj[getLeftObj(DisplayObjNum)].anchoredPosition = rightPos;
        GachaObj[getRightObj(DisplayObjNum)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);

        gachaSelected = getRightNum(gachaSelected);
        this.DisplayObjNum = getRightObj(DisplayObjNum);

        setGachaLRObj();

        setTypeImage();

        
    }

    private void setTypeImage()
    {
        // The window sprite follows the current entry's tab, not its type.
        GachaWindow.sprite = getTypeSprite(gachaType2OBject(Gacha[gachaSelected].tab));
    }


    private void moveFinish()
    {
        // The only place that turns buttons and swiping back on.
        setButtonsActive(true);
        this.canSwipe = true;

    }

    private void setGachaLRObj()
    {
        // Refills all three panels. With two entries both neighbors show the same entry; with one
        // entry all three panels show it.
        setGachaData(this.GachaObj[DisplayObjNum], this.Gacha[gachaSelected]);
        setGachaData(this.GachaObj[getLeftObj(DisplayObjNum)], this.Gacha[getLeftNum(gachaSelected)]);
        setGachaData(this.GachaObj[getRightObj(DisplayObjNum)], this.Gacha[getRightNum(gachaSelected)]);
    
    
        Debug.Log("Selected: "+DisplayObjNum+" "+this.Gacha[gachaSelected].id);
    }

    private void showGachaDetail()
    {

        if (Gacha[gachaSelected].isDetail)
        {
            gachaWebView.ShowWebView(Gacha[gachaSelected].DetailURL);
        }
        // Called even without detail, because OnFinish turned canSwipe off and a tap starts no
        // tween.
        moveFinish();
    }

    private int getRightNum(int num)
    {
        // Wraps around: with gachaNum 3, getRightNum(2) is 0 and getLeftNum(0) is 2.
        if (num + 1 >= gachaNum)
        {
            return 0;
        }
        return num + 1;
    }
    private int getLeftNum(int num)
    {
        if (num - 1 < 0)
        {
            return (gachaNum - 1);
        }
        return num - 1;
    }

    private int getRightObj(int num)
    {
        // Same wrap over the three panels.
        if (num + 1 >= 3)
        {
            return 0;
        }
        return num + 1;
    }
    private int getLeftObj(int num)
    {
        if (num - 1 < 0)
        {
            return 2;
        }
        return num - 1;
    }

    private Sprite getTypeSprite(int type)
    {
        return WindowSprite[type];
    }


    IEnumerator setGachaBanner(string filename,int idx)
    {
        // Reads the bundle from the cache path plus filename and loads the sprite named filename
        // plus ".png". Unload(false) releases the bundle but keeps the loaded sprite. On failure
        // the banner stays null and only an error is logged.
        using (var www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                bannerCache[idx] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
                Gacha[idx].BannerSprite = bannerCache[idx];
                bundle.Unload(false);
            }
            else
            {
                Debug.LogError("GachaSelecter: Fail to Load: " + filename);
            }
        }

    }
    private void setGachaData(RectTransform gachaElement,GachaData data)
    {
        // Each child is looked up by name, and a missing child or component is skipped. The single
        // button gets price1 and Freq 1, the 10Ren button gets price10 and Freq 10, and both carry
        // both prices. Only the single currency icon is resized to native size.
        Transform banner = gachaElement.transform.FindChild("Banner");
        Image bannerImg;
        if (banner)
        {
            bannerImg = banner.GetComponent<Image>();
            bannerImg.sprite = data.BannerSprite;
        }
        Transform single = gachaElement.transform.FindChild("SingleButton");
        GachaButton singleGachaButton;
        if (single)
        {
            singleGachaButton = single.GetComponent<GachaButton>();
            if (singleGachaButton)
            {
                singleGachaButton.Type = data.type;
                singleGachaButton.ID = data.id;
                singleGachaButton.Price = data.price1;
                singleGachaButton.Freq = 1;
                singleGachaButton.Price_1 = data.price1;
                singleGachaButton.Price_10 = data.price10;
            }
        }

        Transform singleNumber = gachaElement.transform.FindChild("SingleButton/num");
        Text singleText;
        if (singleNumber)
        {
            singleText = singleNumber.GetComponent<Text>();
            if (singleText)
            {
                singleText.text = data.price1.ToString();
            }
        }

        Transform singleType = gachaElement.transform.FindChild("SingleButton/Type");
        Image singleImage;
        if (singleType)
        {
            singleImage = singleType.GetComponent<Image>();
            if (singleImage)
            {
                singleImage.sprite = currency[gachaType2OBject(data.type)];
                singleImage.SetNativeSize();
            }
        }


        Transform tenren = gachaElement.transform.FindChild("10Ren");
        GachaButton tenrenGachaButton;
        if (tenren)
        {
            tenrenGachaButton = tenren.GetComponent<GachaButton>();
            if (tenrenGachaButton)
            {
                tenrenGachaButton.Type = data.type;
                tenrenGachaButton.ID = data.id;
                tenrenGachaButton.Price = data.price10;
                tenrenGachaButton.Price_1 = data.price1;
                tenrenGachaButton.Price_10 = data.price10;
                tenrenGachaButton.Freq = 10;
            }
        }

        Transform tenrenNumber = gachaElement.transform.FindChild("10Ren/num");
        Text tenrenText;
        if (tenrenNumber)
        {
            tenrenText = tenrenNumber.GetComponent<Text>();
            if (tenrenText)
            {
                tenrenText.text = data.price10.ToString();
            }
        }

        Transform tenrenType = gachaElement.transform.FindChild("10Ren/Type");
        if (tenrenType)
        {
            Image tenrenImage = tenrenType.GetComponent<Image>();
            if (tenrenImage)
            {
                tenrenImage.sprite = currency[gachaType2OBject(data.type)];
            }
        }
    }

}
