/*
 * Runs the loading screen's character carousel while the main download proceeds. Start shows a
 * downloading overlay, fills the background and each character sprite from cache or server one
 * after another, then builds one indicator dot per imgs entry and places three image slots at
 * left, centre and right. It then finishes the scene load and hands off to LoadSceneManager.
 * Swiping uses three calls in order: OnSwipe records the press x, OnDrug drags the centre slot,
 * and OnFinish either rotates the slots to a neighbour or snaps back. DisplayObj (slot 0 to 2) and
 * DisplayNum (character index) both wrap around.
 */
using torretroLib;
using DG.Tweening;
using LoadAsset;
using multi;
using System.Collections;
using Title;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadCanvasCtrl : MonoBehaviour
{
    public AudioSource source;

    [Header("Character Obj")]
    public Image[] CharaImg;

    public GameObject PointPrefab;

    public GameObject PointParentObj;

    public Image[] DescriptionPrefab;

    public Image[] SerifImg;

    [Header("画像関連")]
    public Sprite[] PointImg;

    /// <summary>
    /// Per-character sprite and sound set read by index; its length sets _allCharNum, the number of
    /// dots and the wrap range of DisplayNum.
    /// </summary>
    public DownLoadCharaImgs[] imgs;

    [Header("背景画像")]
    public Image bgimg;

    private AudioPlayer audioplay;

    /// <summary>
    /// Three slots used as a ring: getLeftObj and getRightObj step through 0, 1, 2 and wrap at the
    /// ends.
    /// </summary>
    private RectTransform[] CharaObj = new RectTransform[3];

    private Vector2 centerPos = new Vector2(0f, 0f);

    /// <summary>
    /// The side slots sit 1300 units off centre, so only the centre slot is on screen between
    /// swipes.
    /// </summary>
    private Vector2 leftPos = new Vector2(-1300f, 0f);

    private Vector2 rightPos = new Vector2(1300f, 0f);

    /// <summary>
    /// Index into imgs of the character in the centre slot.
    /// </summary>
    private int DisplayNum = 0;

    /// <summary>
    /// Which of the three CharaObj slots is currently centred.
    /// </summary>
    private int DisplayObj = 0;

    private int[] _firstcharnum = new int[3];

    private Vector3[] _charpos = new Vector3[3];

    private GameObject[] _charimgs = new GameObject[3];

    private int _allCharNum;

    /// <summary>
    /// A file's position in this array is also the imgs index its sprite goes into, so imgs needs
    /// an entry for every position whose file is in the file table.
    /// </summary>
    private string[] charaName = new string[27]
    {
        "matori_chara",
        "aoyama_chara",
        "yui_chara",
        "natsume_chara",
        "imaoji_chara",
        "watabe_chara",
        "seki_chara",
        "police_chara",
        "asagiri_chara",
        "arakida_chara",
        "sugano_chara",
        "hattori_chara",
        "celeb_chara",
        "otani_chara",
        "maki_chara",
        "kagura_chara",
        "selnorio_chara",
        "brother_chara",
        "makoto_chara",
        "kyosuke_chara",
        "kujofamily_chara",
        "kirishima_chara",
        "kaname_chara",
        "shindo_chara",
        "miyase_chara",
        "kujo_chara",
        "load_last_chara"
    };

    private string[] charaProfile = new string[27]
    {
        "matori_profiles",
        "aoyama_profiles",
        "yui_profiles",
        "natsume_profiles",
        "imaoji_profiles",
        "watabe_profiles",
        "seki_profiles",
        "police_profiles",
        "asagiri_profiles",
        "arakida_profiles",
        "sugano_profiles",
        "hattori_profiles",
        "celeb_profiles",
        "otani_profiles",
        "maki_profiles",
        "kagura_profiles",
        "selnorio_profiles",
        "brother_profiles",
        "makoto_profiles",
        "kyosuke_profiles",
        "kujofamily_profiles",
        "kirishima_profiles",
        "kaname_profiles",
        "shindo_profiles",
        "miyase_profiles",
        "kujo_profiles",
        "load_last_moji"
    };

    private Image[] pointobj;

    /// <summary>
    /// Which of the two description/serif image pairs is visible; descriptionFade writes the other
    /// pair and swaps.
    /// </summary>
    private int displayDesObjnum = 0;

    private string filePath;

    /// <summary>
    /// Cleared when a swipe ends and set again only by moveFinish when the slide or snap-back tween
    /// completes, so input is ignored mid-animation.
    /// </summary>
    private bool canSwipe = true;

    /// <summary>
    /// -50000 marks "no press recorded"; OnDrug does nothing until OnSwipe replaces it, and
    /// OnFinish restores it.
    /// </summary>
    private float tapPoint = -50000f;

    private bool nowLoadAppear = false;

    private float postWaitTime = 0f;

    /// <summary>
    /// Horizontal drag offset from the last OnDrug call; OnFinish reads it and resets it to 0.
    /// </summary>
    private float differ = 0f;

    /// <summary>
    /// The carousel setup has to wait for all downloads, because it reads imgs. dLChecker is
    /// started without waiting and polls the download state, while startDownLoad is awaited only
    /// when NotUsuallogin is false. LoadSceneManager.loadMana must already be set by that
    /// component's Awake.
    /// </summary>
    private IEnumerator Start()
    {
        audioplay = GetComponent<AudioPlayer>();
        filePath = "/Android";
        SceneDataManager.Instance.DownLoadingAppear();
        yield return StartCoroutine(dlFile_Server("dl_bg"));
        // Files are fetched one at a time; each call finishes before the next index starts.
        for (int i = 0; i < charaName.Length; i++)
        {
            yield return StartCoroutine(dlFile_Server(charaName[i], i));
        }
        SceneDataManager.Instance.DownLoadingHide();
        _allCharNum = imgs.Length;
        pointobj = new Image[_allCharNum];
        setUp_CharacterIntroObj();
        yield return new WaitForSeconds(0.5f);
        SceneLoadManager.Instance.FinishLoadScene(false);
        StartCoroutine(LoadSceneManager.loadMana.dLChecker());
        if (!TitleManager.NotUsuallogin)
        {
            yield return StartCoroutine(LoadSceneManager.loadMana.startDownLoad());
        }
    }

    private IEnumerator dlFile_Server(string file, int i)
    {
        if (!DLManager.FileTableContaints(file))
        {
            yield break;
        }
        if (DLManager.CacheFileCheck(file))
        {
            imgs[i].Chara = DLManager.LoadCache(file, ".png");
            yield break;
        }
        Debug.Log("Path : " + DLManager.FileServerPath + DLManager.FileTablePath(file));
        using (WWW www = new WWW(DLManager.FileServerPath + DLManager.FileTablePath(file)))
        {
            yield return www;
            AssetBundle assetBundle = www.assetBundle;
            if (assetBundle != null)
            {
                imgs[i].Chara = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                DLManager.CacheSave(file, www.bytes);
                // Unload(false) frees the bundle but keeps the sprite already loaded from it.
                assetBundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// Same steps as the indexed overload, but the result goes into the background image.
    /// </summary>
    private IEnumerator dlFile_Server(string file)
    {
        if (!DLManager.FileTableContaints(file))
        {
            yield break;
        }
        if (DLManager.CacheFileCheck(file))
        {
            bgimg.sprite = DLManager.LoadCache(file, ".png");
            yield break;
        }
        using (WWW www = new WWW(DLManager.FileServerPath + DLManager.FileTablePath(file)))
        {
            yield return www;
            AssetBundle assetBundle = www.assetBundle;
            if (assetBundle != null)
            {
                bgimg.sprite = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                DLManager.CacheSave(file, www.bytes);
                assetBundle.Unload(false);
            }
        }
    }

    private void PostWaitFinish()
    {
        nowLoadAppear = false;
        postWaitTime = 0f;
        SceneDataManager.Instance.NowLoadingHide();
    }

    /// <summary>
    /// Only a path containing "://" is loaded through WWW; assetBundle is assigned only in that
    /// branch.
    /// </summary>
    private IEnumerator GetStreamingAsset_imgChara(string fileName, int i)
    {
        string path = string.Empty;
        AssetBundle assetBundle = null;
        path = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        if (path.Contains("://"))
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                assetBundle = www.assetBundle;
                if (assetBundle == null)
                {
                    Debug.Log("Failed to load AssetBundle");
                    yield break;
                }
            }
        }
        imgs[i].Chara = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", fileName));
        assetBundle.Unload(false);
    }

    private IEnumerator GetStreamingAsset_backGround(string fileName)
    {
        string path = string.Empty;
        AssetBundle assetBundle = null;
        path = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        if (path.Contains("://"))
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                assetBundle = www.assetBundle;
                if (assetBundle == null)
                {
                    Debug.Log("Failed to load AssetBundle");
                    yield break;
                }
            }
        }
        bgimg.sprite = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", fileName));
        assetBundle.Unload(false);
    }

    /// <summary>
    /// CharaObj has to be filled before charaFirstInit positions it. Resetting displayDesObjnum to
    /// 0 makes descriptionFade write pair 1 first. The dot for DisplayNum (0) gets PointImg[0] and
    /// every other dot gets PointImg[1].
    /// </summary>
    private void setUp_CharacterIntroObj()
    {
        set_firstCharNum();
        for (int i = 0; i < 3; i++)
        {
            CharaObj[i] = CharaImg[i].GetComponent<RectTransform>();
        }
        charaFirstInit();
        displayDesObjnum = 0;
        DisplayNum = 0;
        descriptionFade();
        for (int j = 0; j < _allCharNum; j++)
        {
            GameObject obj = Object.Instantiate(PointPrefab, PointParentObj.transform.position, Quaternion.identity) as GameObject;
            obj.transform.SetParent(PointParentObj.transform, false);
            if (j == DisplayNum)
            {
                obj.GetComponent<Image>().sprite = PointImg[0];
            }
            else
            {
                obj.GetComponent<Image>().sprite = PointImg[1];
            }
            pointobj[j] = obj.GetComponent<Image>();
            pointobj[j].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With DisplayObj 0, slot 0 goes to the centre, slot 2 to the left and slot 1 to the right.
    /// </summary>
    private void charaFirstInit()
    {
        SetSprite(DisplayObj, DisplayNum);
        CharaObj[DisplayObj].anchoredPosition = centerPos;
        CharaObj[getLeftObj(DisplayObj)].anchoredPosition = leftPos;
        CharaObj[getRightObj(DisplayObj)].anchoredPosition = rightPos;
    }

    /// <summary>
    /// Stores the press x in world space; OnDrug measures the drag from this value.
    /// </summary>
    public void OnSwipe()
    {
        Vector3 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        tapPoint = vector.x;
    }

    /// <summary>
    /// Offsets beyond 150 change character, anything else snaps back; both paths end in moveFinish
    /// through a tween's OnComplete, which re-enables swiping.
    /// </summary>
    public void OnFinish()
    {
        if (!canSwipe)
        {
            return;
        }
        canSwipe = false;
        // A drag of +200 (rightwards) shows the previous character, -200 shows the next, and +100
        // only slides the slot back to the centre.
        if (Mathf.Abs(differ) > 150f)
        {
            pointobj[DisplayNum].sprite = PointImg[1];
            if (differ > 0f)
            {
                rightSwipeChanger();
            }
            else
            {
                leftSwipeChanger();
            }
            // The cast is Unity's object-to-bool test, so a voice clip plays only when one is
            // assigned.
            if ((bool)imgs[DisplayNum].Sound)
            {
                source.Stop();
                source.clip = imgs[DisplayNum].Sound;
                source.Play();
            }
            // The old dot was dimmed before the index changed; this lights the dot of the new
            // character.
            pointobj[DisplayNum].sprite = PointImg[0];
            descriptionFade();
            audioplay.AudioPlay();
        }
        else
        {
            CharaObj[DisplayObj].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
        }
        differ = 0f;
        tapPoint = -50000f;
    }

    /// <summary>
    /// Returns early during a tween or before any press. Once the offset passes 300 the swipe ends
    /// immediately.
    /// </summary>
    public void OnDrug()
    {
        if (!canSwipe)
        {
            return;
        }
        if (tapPoint == -50000f)
        {
            return;
        }
        Vector3 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float x = vector.x;
        float num = x - tapPoint;
        if (Mathf.Abs(num) > 300f)
        {
            // differ is only updated below, so OnFinish sees the previous call's offset: 280 then
            // 320 changes character, but a jump from 0 to 320 in one call snaps back.
            OnFinish();
            return;
        }
        CharaObj[DisplayObj].anchoredPosition = new Vector3(num + centerPos.x, 0f, 0f);
        differ = num;
    }

    /// <summary>
    /// Reassigns all three slot sprites around the new centre so the off-screen neighbours are
    /// ready for the next swipe.
    /// </summary>
    private void moveFinish()
    {
        canSwipe = true;
        SetSprite(DisplayObj, DisplayNum);
    }

    /// <summary>
    /// The centre slides right, the left slot slides into the centre and the right slot jumps to
    /// the left to become the new left neighbour. With DisplayObj 0 and DisplayNum 0 this gives
    /// DisplayObj 2 and DisplayNum _allCharNum - 1.
    /// </summary>
    private void rightSwipeChanger()
    {
        CharaObj[DisplayObj].DOAnchorPos(rightPos, 0.5f);
        CharaObj[getLeftObj(DisplayObj)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
        CharaObj[getRightObj(DisplayObj)].anchoredPosition = leftPos;
        DisplayObj = getLeftObj(DisplayObj);
        DisplayNum = get_LeftCharNum(DisplayNum);
    }

    /// <summary>
    /// Mirror of rightSwipeChanger: with DisplayObj 0 and DisplayNum 0 this gives DisplayObj 1 and
    /// DisplayNum 1.
    /// </summary>
    private void leftSwipeChanger()
    {
        CharaObj[DisplayObj].DOAnchorPos(leftPos, 0.5f);
        CharaObj[getRightObj(DisplayObj)].DOAnchorPos(centerPos, 0.5f).OnComplete(moveFinish);
        CharaObj[getLeftObj(DisplayObj)].anchoredPosition = rightPos;
        DisplayObj = getRightObj(DisplayObj);
        DisplayNum = get_RightCharNum(DisplayNum);
    }

    /// <summary>
    /// Cross-fades two image pairs. The hidden pair gets the current character's sprites and fades
    /// in, or is set transparent when a sprite is null. The visible pair fades out, then the
    /// indexes swap, so with displayDesObjnum 0 pair 1 is shown and displayDesObjnum becomes 1.
    /// </summary>
    private void descriptionFade()
    {
        int num = (displayDesObjnum == 0) ? 1 : 0;
        DescriptionPrefab[num].sprite = imgs[DisplayNum].Desc;
        DescriptionPrefab[num].SetNativeSize();
        SerifImg[num].sprite = imgs[DisplayNum].Serif;
        SerifImg[num].SetNativeSize();
        if (imgs[DisplayNum].Serif != null)
        {
            SerifImg[num].DOFade(1f, 1f);
        }
        else
        {
            SerifImg[num].color = new Color(1f, 1f, 1f, 0f);
        }
        SerifImg[displayDesObjnum].DOFade(0f, 1f);
        if (imgs[DisplayNum].Desc != null)
        {
            DescriptionPrefab[num].DOFade(1f, 1f);
        }
        else
        {
            DescriptionPrefab[num].color = new Color(1f, 1f, 1f, 0f);
        }
        DescriptionPrefab[displayDesObjnum].DOFade(0f, 1f);
        displayDesObjnum = num;
    }

    /// <summary>
    /// Ring over three slots: 0 gives 1, 1 gives 2, 2 gives 0.
    /// </summary>
    private int getRightObj(int num)
    {
        if (num + 1 >= 3)
        {
            return 0;
        }
        return num + 1;
    }

    /// <summary>
    /// 0 gives 2, otherwise one less.
    /// </summary>
    private int getLeftObj(int num)
    {
        if (num - 1 < 0)
        {
            return 2;
        }
        return num - 1;
    }

    /// <summary>
    /// With 27 entries, 26 wraps to 0; get_LeftCharNum turns 0 into 26.
    /// </summary>
    private int get_RightCharNum(int num)
    {
        if (num + 1 >= _allCharNum)
        {
            return 0;
        }
        return num + 1;
    }

    private int get_LeftCharNum(int num)
    {
        if (num - 1 < 0)
        {
            return _allCharNum - 1;
        }
        return num - 1;
    }

    /// <summary>
    /// Centres imgs[id] in objNum and puts its neighbours in the adjacent slots. Only the
    /// neighbours are resized to their sprites' native size.
    /// </summary>
    private void SetSprite(int objNum, int id)
    {
        CharaImg[objNum].sprite = imgs[id].Chara;
        CharaImg[getLeftObj(objNum)].sprite = imgs[get_LeftCharNum(id)].Chara;
        CharaImg[getRightObj(objNum)].sprite = imgs[get_RightCharNum(id)].Chara;
        CharaImg[getLeftObj(objNum)].SetNativeSize();
        CharaImg[getRightObj(objNum)].SetNativeSize();
    }

    /// <summary>
    /// Stores the left, centre and right character indexes around DisplayNum, at positions 0, 1 and
    /// 2.
    /// </summary>
    private void set_firstCharNum()
    {
        _firstcharnum[1] = DisplayNum;
        _firstcharnum[0] = get_LeftCharNum(DisplayNum);
        _firstcharnum[2] = get_RightCharNum(DisplayNum);
    }
}
