/*
 * Plays the lead-in before a story starts in the Novel scene. Open writes the chosen story into
 * the shared NovelDataManager and loads the background image from an asset bundle in the cache
 * path. For types 1 and 4 it also loads the title image, and then it runs Display. Display holds
 * the curtain black, fades it out, waits, fades it back to black and calls StartUtage, which
 * reinitialises the novel data and loads the Novel scene. The sprite loads and the fade sequence
 * are separate coroutines, and Display does not wait for the sprites.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SimpleJSON;
using torretroLib;
using multi;

/// <summary>
/// 宴スタートまでの演出の制御クラス
/// </summary>
namespace SubStorySelectScene
{
    public class UtageStarterCtrl : MonoBehaviour
    {
        // 背景画像
        [SerializeField]
        private Image background;
        // ストーリーネーム画像
        [SerializeField]
        private Image storyName;
        // カーテン画像
        [SerializeField]
        private Image curtain;
        // 黒くなっている時間
        [SerializeField]
        private float blackTime = 0.3f;
        // 演出時間
        [SerializeField]
        private float waitTime = 3.0f;
        // Fadeのスピード
        [SerializeField]
        private float fadeSpeed = 0.033f;

        /// <summary>
        /// 画面タッチ後、宴開始演出が入る。Novel用のデータをセット。Scenarioはフォルダ名を取得し、リソースを読み込む。
        /// また、宴開始前に演出が入る。
        /// </summary>
        /// <param name="storyInfo">open updateData</param>
        public void Open(StoryInfo storyInfo)
        {
            // The group is made fully visible and set to block raycasts for the duration of the
            // lead-in.
            CanvasGroup cg = GetComponent<CanvasGroup>();
            cg.alpha = 1f;
            cg.blocksRaycasts = true;

            //set Novel Data
            NovelDataManager novelData = SceneDataManager.Instance.NovelData;
            novelData.StartFile = storyInfo.StartFile;
            novelData.ScenarioNo = storyInfo.No;
            novelData.StoryType = storyInfo.Type;

            Debug.Log("storyInfo : " + storyInfo.StartFile + " " + storyInfo.No);
            //読み込み演出準備
            StartCoroutine(getSprite(storyInfo.StartFile, 0));

            switch (storyInfo.Type)
            {
                /// Story(メイン、永遠)
                case 1:
                case 4:    
                    //タイトル画像
                    StartCoroutine(getSprite("cover_title_story" + storyInfo.No.ToString("00"), 1));
                    break;

                /// Side
                case 2:
                    // Side and Record stories get no title image, so the name image is hidden and
                    // its sprite cleared.
                    storyName.gameObject.SetActive(false);
                    storyName.sprite = null;
                    break;

                /// Record
                case 3:
                    storyName.gameObject.SetActive(false);
                    storyName.sprite = null;
                    break;
            }
            Debug.Log("Display()");
            //宴開始に向かう演出
            StartCoroutine(Display());
        }

        /// <summary>
        /// state 0 fills the background image and any other value fills the story-name image; the
        /// bundle file and the sprite inside share a name, with ".png" appended for the asset.
        /// </summary>
        private IEnumerator getSprite(string file, int state)
        {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
            {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                //背景の場合
                if (state == 0)
                {
                    background.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                }
                else
                {
                    storyName.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                }
                // Unload(false) releases the bundle but keeps the already loaded sprite, so the
                // image keeps showing it.
                bundle.Unload(false);
            }
        }

        /// <summary>
        /// 宴に移動する
        /// </summary>
        public void StartUtage()
        {
            // Reached from the end of Fadeout once the screen is black; it re-enables multi-touch,
            // reinitialises the novel data and sets loadToUtage before the Novel scene is loaded.
            Input.multiTouchEnabled = true;
            //初期化呼び出し
            SceneDataManager.Instance.NovelData.Init();
            SubstoryDataSender.Fetch();
            SubstoryDataSender.Display();
            //音用
            SceneDataManager.Instance.GameData.loadToUtage = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.Novel);
            Debug.Log("ここで宴に移動");
        }

        private IEnumerator Display()
        {
            // The curtain starts opaque black and stays that way for blackTime seconds before
            // fading.
            curtain.color = new Color(0, 0, 0, 1f);
            yield return new WaitForSeconds(blackTime);
            Debug.Log("Fadein()");
            yield return StartCoroutine(Fadein());

            yield return new WaitForSeconds(waitTime);
            Debug.Log("Fadein()");
            yield return StartCoroutine(Fadeout());
        }

        //Black → Trans
        private IEnumerator Fadein()
        {
            Color diff = new Color(0, 0, 0, fadeSpeed);
            curtain.color = new Color(0, 0, 0, 1f);
            // With the default fadeSpeed of 0.033 the alpha drops by 0.033 per frame and falls
            // below 0 after 31 frames (1 - 31 × 0.033 = -0.023), so the fade's length depends on
            // frame rate.
            while (curtain.color.a > 0f)
            {
                curtain.color -= diff;
                yield return null;
            }

            // Snaps alpha to exactly 0 because the last step overshoots below zero.
            curtain.color = new Color(0, 0, 0, 0f);
        }

        //Trans → Black
        private IEnumerator Fadeout()
        {
            Color diff = new Color(0, 0, 0, fadeSpeed);
            curtain.color = new Color(0, 0, 0, 0f);
            // Mirrors Fadein: alpha rises by fadeSpeed per frame until it reaches at least 1, then
            // is set to exactly 1.
            while (curtain.color.a < 1f)
            {
                curtain.color += diff;
                yield return null;
            }

            curtain.color = new Color(0, 0, 0, 1f);

            // The story is started only from here, after the screen is fully black.
            StartUtage();
        }

        private void OnFinish(JSONNode data)
        {
            //エラーチェック
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.ScenarioSelect, string.Empty, string.Empty))
            {
                return;
            }
            Debug.Log(data);
        }
    }
}
