/*
 * Plays an end-credits sequence. It loads the background sprites from asset-bundle files in the
 * cache path, fades the canvas in, and scrolls the credits text upward over endrollTime while
 * crossfading between two background Images. It then waits for a mouse press, fades out, invokes
 * endrollFinish once and deactivates itself. Update reads the mouse button to speed the scroll up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class MapEndrollManager : MonoBehaviour
{

    public AudioSource EndrollBGM;
    public Image[] BackImgs;
    public RectTransform EndrollText;

    private CanvasGroup canvas;

    [Header("エンドロールファイル名")]
    public string[] endroll_files;
    /// <summary>
    /// Scroll duration in seconds at speed 1; holding the mouse button shortens it.
    /// </summary>
    public float endrollTime = 60;

    private Sprite[] imgs;
    private int imgsNum;
    private float speed;
    /// <summary>
    /// Index of the background sprite currently shown; it advances every 10 units of scaled time.
    /// </summary>
    private int phase;
    /// <summary>
    /// Selects which of the two BackImgs is in front (0 or 1); OtherShow is the other one.
    /// </summary>
    private int isShow;

    private float To;
    private float Height;

    /// <summary>
    /// Blocks the next image change until the previous fade-out completes.
    /// </summary>
    private bool isFade;

    /// <summary>
    /// This wait is 2.5 seconds long.
    /// </summary>
    private WaitForSeconds threeWait = new WaitForSeconds(2.5f);

    [System.NonSerialized]
    public UnityEvent endrollFinish = new UnityEvent();

    public void StartEndroll()
    {
        gameObject.SetActive(true);
        StartCoroutine(EndrollCo());
    }

    private void Init()
    {
        canvas = GetComponent<CanvasGroup>();
        canvas.alpha = 0f;
        speed = 1;
        imgsNum = endroll_files.Length;
        imgs = new Sprite[endroll_files.Length];
        phase = 0;
        isFade = false;
        isShow = 0;
        EndrollBGM.volume = 1;
        BackImgs[isShow].color = new Color(1, 1, 1, 0);
        // BackImgs needs at least two entries, since the front and back images alternate.
        BackImgs[OtherShow].color = new Color(1, 1, 1, 0);
        gameObject.SetActive(true);
        EndrollText.pivot = new Vector2(0.5f, 1f);
        EndrollText.anchoredPosition = new Vector2(0, 0);
        // The text starts Height below its anchor, which is its own height plus a 200-unit margin.
        Height = EndrollText.sizeDelta.y + 200;
        Debug.Log(Height);
        To = 260;
    }

    public IEnumerator EndrollCo()
    {

        yield return new WaitForEndOfFrame();
        Init();
        for (int i = 0; i < imgsNum; i++)
        {
            yield return StartCoroutine(setEndrollImg(endroll_files[i], i));
        }
        BackImgs[isShow].sprite = imgs[phase];
        BackImgs[isShow].SetNativeSize();

        yield return StartCoroutine(EndrollExecute());

        endrollFinish.Invoke();
        // Listeners are removed after the call, so each run's subscribers are called only once.
        endrollFinish.RemoveAllListeners();
        gameObject.SetActive(false);
    }

    private IEnumerator EndrollExecute()
    {
        canvas.DOFade(1, 2f);
        yield return threeWait;
        BackImgs[isShow].DOFade(1, 3f);
        EndrollBGM.Play();
        EndrollText.anchoredPosition = new Vector2(0f, -Height);
        EndrollText.pivot = new Vector2(0.5f, 0f);
        var p = EndrollText.anchoredPosition;
        float startPos = p.y;
        float time = 0;
        // Lerps y from -Height up to To (260). Time is scaled by speed, so holding the mouse
        // button ends the scroll sooner.
        while (EndrollText.anchoredPosition.y < To)
        {
            float targetY = UnityEngine.Mathf.Lerp(startPos, To, time / endrollTime);
            EndrollText.anchoredPosition = new Vector2(0f, targetY);
            time += UnityEngine.Time.deltaTime * speed;
            if (phase < endroll_files.Length)
            {
                this.endrollImgCtrl(time);
            }

            yield return null;
        }
        yield return threeWait;

        while (true)
        {
            // After the text stops, waits for a mouse press before fading out.
            if (Input.GetMouseButton(0))
            {
                break;
            }

            yield return null;
        }
        EndrollBGM.DOFade(0, 1);
        canvas.DOFade(0, 2f);

        yield return threeWait;

    }

    private void endrollImgCtrl(float time)
    {
        // One phase per 10 units of time; for example, time 25 gives 2. Each step waits for the
        // previous fade to finish.
        int showTimePhase = (int)(time * 0.1f);
        if (!isFade && showTimePhase > phase)
        {
            isFade = true;
            phase++;
            if (phase == endroll_files.Length)
            {
                // After the last sprite, only fades out the front image; phase then equals the
                // file count, and EndrollExecute stops calling this method.
                BackImgs[isShow].DOFade(0, 3f).OnComplete(fadeFinish);
            }
            else
            {
                BackImgs[OtherShow].sprite = imgs[phase];
                BackImgs[OtherShow].SetNativeSize();
                BackImgs[isShow].DOFade(0, 1.5f).OnComplete(fadeFinish);
                BackImgs[OtherShow].DOFade(1, 2.5f);
                isShow = (isShow == 0) ? 1 : 0;
            }
        }
    }

    private void fadeFinish()
    {
        isFade = false;
    }

    private int OtherShow
    {
        get
        {
            return (isShow == 0) ? 1 : 0;
        }
    }

    //背景をキャッシュから読み込む
    private IEnumerator setEndrollImg(string filename, int idx)
    {
        // Loads an asset bundle from the local cache file named filename and takes the sprite
        // "<filename>.png" from it.
        using (WWW www = new WWW("file://" + torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.CachePath + filename))
        {
            yield return www;

            //データを取得できてるかを確認する
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                //読み込んだデータを反映させる
                imgs[idx] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
                // Unload(false) frees the bundle but keeps the sprite that was loaded from it.
                bundle.Unload(false);
            }
            else
            {
                //PNGの上げ忘れ等だと、ここに入ると思います
                Debug.LogError("MapEndrollManager:");
                print("Fail to Load: " + filename);
            }
        }
    }

    /// <summary>
    /// While the mouse button is held, speed rises by 8 per second until it passes 20; once
    /// released, it falls by 15 per second back to 1.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (speed < 20)
            { speed += Time.deltaTime * 8; }
        }
        else
        {
            if (speed > 1)
            {
                speed -= Time.deltaTime * 15;
                if (speed < 1)
                {
                    speed = 1;
                }
            }
        }
    }
}
