//------------------------------------------------------
//LoadingMangaクラスクラス
//------------------------------------------------------
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using multi;

namespace multi
{
    /// <summary>
    /// Keeps one loading overlay alive across scenes. The overlay shows a randomly rotating manga
    /// image, a progress gauge with "done/total" text, and a fade curtain.
    /// </summary>
    public class LoadingManga : torretroLib.SingletonMonoBehaviour<LoadingManga>
    {
        enum State
        {
            Loading,    // loading状態
            FinishLoad, // loading終了
        }

        State state = State.Loading;

        [SerializeField]
        Image loadingManga;
        [SerializeField]
        GameObject loadBg;
        [SerializeField]
        Image loadgauge;
        [SerializeField]
        Text loadText;

        [SerializeField]
        Image curtain;
        /// <summary>
        /// isFinish and sucessCount are shared by the download coroutines and dlChechker. Setting
        /// isFinish ends the gauge loop.
        /// </summary>
        bool isFinish = false;

        float progress = 0;

        bool isWait = true;

        protected UnityEngine.Color permation = new UnityEngine.Color(0f, 0f, 0f, 0f);
        protected UnityEngine.Color defalutColor = new UnityEngine.Color(1f, 1f, 1f, 1f);


        /// <summary>
        /// The sprite list is static, so it outlives this instance and is loaded only once.
        /// </summary>
        private static List<Sprite> loadingMangaes = new List<Sprite>();

        int sucessCount = 0;

        int maxFileCount;

        /// <summary>
        /// Keeps the screen from sleeping during loads. A duplicate instance destroys its whole
        /// GameObject, and the survivor persists across scene loads.
        /// </summary>
        void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (this != Instance)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        void init()
        {
            // Loads loading_manga1 through loading_manga16, 16 sprites in all, from the DLManager
            // cache.
            for (int i = 1; i < 17; i++)
            {
                Sprite sprite = DLManager.LoadCache("loading_manga" + i, ".png");
                Debug.Log("LoadingManga : " + sprite);
                loadingMangaes.Add(DLManager.LoadCache("loading_manga" + i, ".png"));
            }
        }
        #region パブリックメソッド

        //  画面遷移時に画面を黒くする
        public void CurtainOn(bool isActive)
        {
            // The curtain always fades to full alpha over 0.5 seconds, whatever value isActive
            // has.
            curtain.gameObject.SetActive(isActive);
            curtain.DOFade(1f, 0.5f).OnComplete(() => Debug.Log("Fadeを終了")); ;
        }

        /// <summary>
        ///  シーンが開かれた後画面を明るくする
        /// </summary>
        public void CurtaionOff()
        {
            // The curtain is deactivated only after the fade completes, so the fade stays visible.
            curtain.DOFade(0, 0.1f).OnComplete(() =>
            {
                curtain.gameObject.SetActive(false);
            });

        }




        #endregion



        /// <summary>
        /// Recomputes the gauge every frame until isFinish is set, then forces it to full.
        /// </summary>
        IEnumerator dlChechker(int maxCount)
        {
            maxFileCount = maxCount;
            loadText.text = "0/" + maxCount.ToString();

            while (!isFinish)
            {
                yield return 0;
                loadgaugeProgress(maxFileCount);
            }
            loadgauge.fillAmount = 1;
            loadText.text = maxFileCount.ToString() + "/" + maxFileCount.ToString();
            yield break;
        }

        void loadgaugeProgress(int maxCount)
        {
            int trueMaxCount = maxCount;
            // For example, 3 successes out of 12 give fill 0.25 and the text "3/12". Reaching
            // equality sets isFinish.
            float progress = (float)sucessCount / (float)maxCount;

            loadgauge.fillAmount = progress;
            loadText.text = string.Concat(sucessCount, "/", maxCount.ToString());

            Debug.Log("MaxCount : " + maxCount);
            Debug.Log("成功数 : " + sucessCount);


            if (sucessCount == maxCount)
            {
                isFinish = true;
            }

        }




        /// <summary>
        /// Returns immediately if the file is already cached. With isHome it shows a one-file
        /// gauge. The final yielded value is the texture loaded from the bundle, or null if the
        /// download or bundle failed.
        /// </summary>
        public IEnumerator WWWTexture2DLoad(string fileName, bool isHome = false)
        {
            if (File.Exists(DLManager.CachePath + fileName))
            {
                yield break;
            }

            //ダウンロードの前にデータをキャッシュにするかを調べる
            var fullPath = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(fileName));
            Texture2D tex = null;

            if (isHome)
            {
                isFinish = false;
                sucessCount = 0;
                loadBg.SetActive(true);
                StartCoroutine(dlChechker(1));
            }

            using (WWW www = new WWW(fullPath))
            {
                yield return www;
                while (!www.isDone)
                {
                    yield return 0;
                }
                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    Debug.Log("成功 : " + fileName);
                    progress = 1;

                    AssetBundle bundle = www.assetBundle;

                    if (bundle != null)
                    {
                        //画像の場合
                        tex = bundle.LoadAsset<Texture2D>(string.Format("{0}.png", fileName));
                        FileMoveWatcher.Add(FileMoveWatcher.FileType.Live2d, fileName);
                        File.WriteAllBytes(DLManager.CachePath + fileName, www.bytes);

                        if (isHome)
                        {
                            sucessCount += 1;
                        }

                        // Unload(false) releases the bundle but keeps the loaded texture usable.
                        bundle.Unload(false);

                    }
                }
            }
            // Setting isFinish even after a failure makes the gauge jump to full instead of
            // waiting forever.
            if (isHome)
            {
                isFinish = true;
            }
            yield return tex;
        }
        /// <summary>
        /// Every call starts another dlChechker for dlCount. sucessCount is not reset here;
        /// GetMangaSprite resets it, so the gauge completes once the successes across calls reach
        /// dlCount.
        /// </summary>
        public IEnumerator WWWResourceLoad(string fileName, int dlCount)
        {
            var fullPath = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(fileName));

            loadBg.SetActive(true);
            StartCoroutine(dlChechker(dlCount));

            using (WWW www = new WWW(fullPath))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    Debug.Log("成功 : " + fileName);
                    File.WriteAllBytes(DLManager.CachePath + fileName, www.bytes);
                    sucessCount += 1;
                }
                else
                {
                    Debug.LogError("失敗 : " + fileName + " : " + www.error);
                }
            }
            yield break;
        }


        public void Permeasion(bool isPermeation)
        {
            // true makes the manga image fully transparent, and false restores opaque white.
            state = (isPermeation) ? State.FinishLoad : State.Loading;
            loadingManga.color = (isPermeation) ? permation : defalutColor;
        }

        /// <summary>
        /// Setting isFinish ends the running gauge loop. The gauge is then forced to full over two
        /// frames before the background is hidden.
        /// </summary>
        public IEnumerator StopMangaSprite()
        {
            Debug.Log("DLManga終了");

            isFinish = true;
            this.StopCoroutine(dlChechker(maxFileCount));
            yield return 0;

            loadgauge.fillAmount = 1;
            loadText.text = maxFileCount.ToString() + "/" + maxFileCount.ToString();
            yield return 0;
            loadBg.SetActive(false);
            this.StopCoroutine(GetMangaSprite());


            yield break;
        }

        /// <summary>
        /// Loads sprites lazily and resets the counters and gauge. It then swaps the image every 3
        /// seconds and never ends by itself.
        /// </summary>
        public IEnumerator GetMangaSprite()
        {
            if (loadingMangaes.Count == 0)
            {
                init();
            }

            sucessCount = 0;
            loadgauge.fillAmount = 0;
            isFinish = false;
            loadBg.SetActive(false);
            while (true)
            {
                // The integer overload excludes the upper bound, so the index is 0 to 15, which
                // matches the 16 sprites from init.
                int rand = UnityEngine.Random.Range(0, 16);

                loadingManga.sprite = loadingMangaes[rand];
                yield return new WaitForSeconds(3f);
            }
        }
    }
}
