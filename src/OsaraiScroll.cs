/*
 * A tutorial review carousel over a horizontal ScrollRect. Unless the player's tutorial counter
 * has reached 5, it loads six sprites one after another from cached asset bundles and pins the
 * scroll at its left end until the first press. On each release, Update snaps the normalized
 * position toward the nearest multiple of 0.25, which gives five page stops from 0 to 1. It does
 * this either directly or by starting LeftSlide or RightSlide, which step the position by
 * ScrollWidth every CycleTime seconds. The arrows and the tap-to-next hint follow the position,
 * and a release at the right end hides the whole carousel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class OsaraiScroll : MonoBehaviour
{
    public GameObject Curtain;
    public ScrollRect ScrollRect;

    /// <summary>
    /// Seconds between slide steps; tutorialStart sets it to 0.01.
    /// </summary>
    float CycleTime;
    /// <summary>
    /// Set when a release launches a slide; a loop iteration in Update that matches no branch
    /// clears it, so a later release can launch another slide.
    /// </summary>
    bool OnOff;
    /// <summary>
    /// Serves as both the per-step slide distance and the tolerance band around each page stop;
    /// tutorialStart sets it to 0.05.
    /// </summary>
    float ScrollWidth;
    /// <summary>
    /// The page stop that the slide coroutines move toward, and the reference Update uses to judge
    /// which way a release moved.
    /// </summary>
    float horizontalPosition;

    public GameObject OsaraiScrollObject;
    public GameObject LeftYajirushi;
    public GameObject RightYajirushi;
    public Sprite[] YajirushiSprites;
    public Image[] YajirushiImages;
    public Sprite[] OsaraiSprites;
    public Image[] OsaraiImages;

    public GameObject TapToNextObject;
    public Image TapToNextImage;

    /// <summary>
    /// While true, Update holds the scroll at 0 every frame; the first mouse press clears it.
    /// </summary>
    bool isfirst=false;

    /// <summary>
    /// tutorialStart fills slots 2 to 7 with the hint sprite and the five page sprites.
    /// </summary>
    public Sprite[] BundleSprite = new Sprite[8];
    /// <summary>
    /// The normalized position captured at mouse release and compared against the previous target.
    /// </summary>
    float AfterScrollPosition;

    /// <summary>
    /// Makes the close at the right end happen once.
    /// </summary>
    private bool isLoad = false;

    /// <summary>
    /// Opens the bundle named file under the cache path through a file URL and stores its sprite
    /// named file plus ".png" in BundleSprite[num]; if the bundle fails to load, the slot keeps its
    /// prior value and only errors are logged.
    /// </summary>
    IEnumerator GetSprite(string file, int num)
    {
        using (WWW www = new WWW("file://" + torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.CachePath + file))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                BundleSprite[num] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                // Unloading with false releases the bundle but keeps the already-loaded sprite
                // usable.
                bundle.Unload(false);
            }
            else
            {
                Debug.LogError("Osarai: ");
                print("Fail to Load: ");
            }
        }
    }

    void Start()
    {
        StartCoroutine(tutorialStart());
    }

    public IEnumerator tutorialStart()
    {
        // A counter of 5 or more skips the carousel entirely and hides it.
        if(torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.isTutorial>=5)
        {
            OsaraiScrollObject.SetActive(false);
            yield break;
        }

        // Each load is awaited before its slot is read, so the assignment below never sees a slot
        // that is still loading.
        yield return StartCoroutine(GetSprite("tap_to_next_tutorial",2));
        TapToNextImage.sprite = BundleSprite[2];
        yield return StartCoroutine(GetSprite("osarai01_tutorial",3));
        OsaraiSprites[0] = BundleSprite[3];
        yield return StartCoroutine(GetSprite("osarai02_tutorial",4));
        OsaraiSprites[1] = BundleSprite[4];
        yield return StartCoroutine(GetSprite("osarai03_tutorial",5));
        OsaraiSprites[2] = BundleSprite[5];
        yield return StartCoroutine(GetSprite("osarai04_tutorial",6));
        OsaraiSprites[3] = BundleSprite[6];
        yield return StartCoroutine(GetSprite("osarai05_tutorial",7));
        OsaraiSprites[4] = BundleSprite[7];
        // Requires OsaraiImages to have at least five entries.
        for(int i=0;i<5;i++)
        {
            OsaraiImages[i].sprite = OsaraiSprites[i];
        }


        OnOff = false;
        isfirst = true;
        horizontalPosition = 0;
        ScrollWidth = 0.05f;
        CycleTime = 0.01f;
        // Stopping by name only affects coroutines started by name, which is how Update and the
        // slides start them.
        StopCoroutine("LeftSlide");
        StopCoroutine("RightSlide");
        ScrollRect.horizontalNormalizedPosition = 0;
        Curtain.SetActive(true);
        Debug.Log("is started."+ScrollRect.horizontalNormalizedPosition);
    }
		
    void Update()
    {
        if(isfirst)
        {
            // Forcing 0 every frame cancels any drift or inertia before the user first touches the
            // carousel.
            ScrollRect.horizontalNormalizedPosition=0;
            if (Input.GetMouseButtonDown(0))
            {
                isfirst=false;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
           // A press stops any running slide so the user's drag takes over from the animation.
           StopCoroutine("LeftSlide");
           StopCoroutine("RightSlide");
        }else if (Input.GetMouseButtonUp(0))
        {
            AfterScrollPosition = ScrollRect.horizontalNormalizedPosition;
            // Scans the stops i*0.25 for i from -1 to 4, so overscroll just beyond 0 or 1 still
            // finds a stop; a branch that launches or decides a slide breaks out of the scan.
            for (int i = -1; i <= 4; i++)
            {
                // Just left of a stop, within 1/12, the carousel slides forward to it; for
                // example, 0.18 lies in (0.1667, 0.20) for the stop 0.25, so LeftSlide targets
                // 0.25.
                if (ScrollRect.horizontalNormalizedPosition > i * 0.25f - 1f / 12 && ScrollRect.horizontalNormalizedPosition < i * 0.25f - ScrollWidth)
                {
                    if (OnOff == false)
                    {
                        OnOff = true;
                        horizontalPosition = i * 0.25f;
                        StartCoroutine("LeftSlide");
                    }
                    break;
                }
                else if (ScrollRect.horizontalNormalizedPosition > 0 && ScrollRect.horizontalNormalizedPosition < 1 && ScrollRect.horizontalNormalizedPosition > i * 0.25f + 1f / 12 && ScrollRect.horizontalNormalizedPosition < i * 0.25f + 1f / 6 && OnOff == false)
                {
                    OnOff = true;
                    if (AfterScrollPosition - horizontalPosition > 1f / 12)
                    {
                        horizontalPosition = (i + 1) * 0.25f;
                        StartCoroutine("LeftSlide");
                    }
                    else if (AfterScrollPosition - horizontalPosition < -(1f / 12))
                    {
                        horizontalPosition = i * 0.25f;
                        StartCoroutine("RightSlide");
                    }

                    break;
                }
                else if (ScrollRect.horizontalNormalizedPosition < i * 0.25f + 1f / 12 && ScrollRect.horizontalNormalizedPosition > i * 0.25f + ScrollWidth)
                {
                    if (OnOff == false)
                    {
                        OnOff = true;
                        horizontalPosition = i * 0.25f;
                        StartCoroutine("RightSlide");
                    }
                    break;
                }
                else if (ScrollRect.horizontalNormalizedPosition <= i * 0.25f + ScrollWidth && ScrollRect.horizontalNormalizedPosition >= i * 0.25f - ScrollWidth)
                {
                    horizontalPosition = i * 0.25f;
                    ScrollRect.horizontalNormalizedPosition = horizontalPosition;
                }
                OnOff = false;
            }
        }
        // Arrow visibility follows the position: near 0 only the right arrow shows, in between
        // both show, and near 1 only the left arrow shows, along with the tap-to-next hint.
        if (ScrollRect.horizontalNormalizedPosition > -0.01f && ScrollRect.horizontalNormalizedPosition < 0.01f )
        {
            LeftYajirushi.SetActive(false);
            RightYajirushi.SetActive(true);
        }
        if (ScrollRect.horizontalNormalizedPosition >= 0.01f && ScrollRect.horizontalNormalizedPosition <= 0.99f)
        {
            LeftYajirushi.SetActive(true);
            RightYajirushi.SetActive(true);
        }
        if (ScrollRect.horizontalNormalizedPosition > 0.99f && ScrollRect.horizontalNormalizedPosition < 1.01f )
        {
            LeftYajirushi.SetActive(true);
            RightYajirushi.SetActive(false);
            TapToNextObject.SetActive(true);
            // A release while resting at the last page hides the carousel; isLoad keeps this from
            // repeating.
            if (Input.GetMouseButtonUp(0) && !isLoad)
            {
                isLoad = true;
                OsaraiScrollObject.SetActive(false);
            }
        }
        else
        {
            TapToNextObject.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the position by ScrollWidth every CycleTime until it is within one step of the
    /// target, then takes one final step clamped to the target. From 0.18 toward 0.25, the loop
    /// runs once to 0.23, and the final step to 0.28 is clamped back to 0.25.
    /// </summary>
    IEnumerator LeftSlide()
    {
        // Stops the opposite slide so the two never pull against each other.
        StopCoroutine("RightSlide");
        while (ScrollRect.horizontalNormalizedPosition < horizontalPosition - ScrollWidth)
        {
            // A new press ends the slide at once and leaves the position wherever it stopped.
            if (Input.GetMouseButtonDown(0))
            {
                yield break;
            }
			
            ScrollRect.horizontalNormalizedPosition += ScrollWidth;
			
            yield return new WaitForSeconds(CycleTime);
        }
			
        ScrollRect.horizontalNormalizedPosition += ScrollWidth;
        if (ScrollRect.horizontalNormalizedPosition > horizontalPosition)
        {
            ScrollRect.horizontalNormalizedPosition = horizontalPosition;
        }
        yield break;
    }

    /// <summary>
    /// The mirror of LeftSlide: it lowers the position by ScrollWidth until it is within one step
    /// above the target, then takes a final step clamped so it never undershoots.
    /// </summary>
    IEnumerator RightSlide()
    {
        StopCoroutine("LeftSlide");
        while (ScrollRect.horizontalNormalizedPosition > horizontalPosition + ScrollWidth)
        {
            if (Input.GetMouseButtonDown(0))
            {
                yield break;
            }
			
            ScrollRect.horizontalNormalizedPosition -= ScrollWidth;
			
            yield return new WaitForSeconds(CycleTime);
        }
			
        ScrollRect.horizontalNormalizedPosition -= ScrollWidth;
        if (ScrollRect.horizontalNormalizedPosition < horizontalPosition)
        {
            ScrollRect.horizontalNormalizedPosition = horizontalPosition;
        }
        yield break;
    }
}
