/*
 * Fills and runs the confirmation window for one story. Open(StoryInfo) loads the title and cost
 * icon sprites from cached asset bundles, writes the cost and the held amount, and publishes the
 * cost through the static Evi_need_num that MiniStoryButton checks. MiniStoryButton then drives
 * the rest, calling setInteractable, OnTapBack on a failed request and Fadeout before it hands the
 * story on. Sprites load in coroutines, so the window can open before they appear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;
using torretroLib;
using multi;

namespace SubStorySelectScene {
    public class MiniStoryWindowCtrl : WindowCtrl {
	    [SerializeField]
	    private Image image_storyTitle;

        [SerializeField]
        private Image image_cost;
	    [SerializeField]
	    private Text text_costType;
	    [SerializeField]
	    private Text text_costValue;
	    [SerializeField]
	    private Text text_costValueUnit;
	    [SerializeField]
	    private Text text_haveType;
	    [SerializeField]
	    private Text text_haveValue;
	    [SerializeField]
	    private Text text_haveValueUnit;
	    [SerializeField]
	    private Button button_eviRead;
	    [SerializeField]
	    private Button button_OK;
	    [SerializeField]
	    private Button button_cancel;
	    [SerializeField]
	    private RawImage filter;
        [SerializeField]
        private Image curtain;

        [SerializeField]
        private GameObject anywayButton;
         /// <summary>
         /// Shared with MiniStoryButton; holds the Cost of the story most recently passed to Open,
         /// and is 0 before any Open.
         /// </summary>
         public static int Evi_need_num = 0;

        public static StoryInfo m_storyInfo = new StoryInfo();

	    enum TitleType {
		    normal,
		    special
    	    
	    }
        public override int id {
            get {
                return 3;
            }
        }
        
        public override void Open() {
            base.Open();
        }
        //<summary>
        //画像のセット
        //</summary>
	    IEnumerator setResource(string file) {
		    using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file)) {
			    yield return www;
			    AssetBundle bundle = www.assetBundle;
                if (bundle != null) {
				    image_storyTitle.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				    bundle.Unload(false);//AssetBundle本体のメモリを解放する
			    } else {
                    Debug.LogError("MiniStoryWindowCtrl: ");
                    print("Fail to Load: " + file);
			    }
		    }
	    }

        IEnumerator setResource(string file, Image image) {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))  {
                yield return www;
                if (string.IsNullOrEmpty(www.error)) {
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null) {
                        image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                        image.SetNativeSize();
                        bundle.Unload(false);//AssetBundle本体のメモリを解放する
                    }
                } else {
                    Debug.LogError("MiniStoryWindowCtrl: Fail to Load: " + file);
                }
            }
        }

	    public void Open(StoryInfo storyInfo) {
            setInteractable(true);
            m_storyInfo = storyInfo;

            filter.enabled = true;


            Debug.Log("type = " + storyInfo.Type);
            // Types 1 and 4 use a numbered title bundle, e.g. No 3 gives story_title03; types 2
            // and 3 use fixed bundles; any other type logs an error and leaves the title sprite
            // unchanged.
            switch (storyInfo.Type) {
                //本編
                case 1: case 4:

                    StartCoroutine(setResource("story_title" + "" + storyInfo.No.ToString("00")));
                    break;

                //first,ゲージ番外編
                case 2:
                    StartCoroutine(setResource("normal_end_title"));
                    break;

                //happy
                case 3:
                    StartCoroutine(setResource("happy_end_title"));
                    break;
                default:

                    Debug.LogError("Not correct Type", this);
                    break;
            }
       
            text_costType.text = "消費" + storyInfo.CostFileNameJpn +"：";
            text_haveType.text = "所持" + storyInfo.CostFileNameJpn + "：";

	        StartCoroutine(setResource(storyInfo.CostFileName, image_cost));

            text_costValue.text = storyInfo.Cost.ToString();
            // Set before the IsRead check, so a read story still stores its full Cost here even
            // though the text shows 0.
            Evi_need_num = storyInfo.Cost;
            
            Debug.Log("IsRead = " + storyInfo.IsRead);
            if(storyInfo.IsRead == 1) {
                text_costValue.text = "0";
                anywayButton.SetActive(false);
            } else {
                anywayButton.SetActive(true);
            }

            // Pads the unit mark with two spaces per digit plus one so it sits after the number: a
            // cost text of "12" gives five spaces, then コ.
            StringBuilder stC3 = new StringBuilder();
            for (int i = 0; i < text_costValue.text.Length * 2 + 1; i++) {
                stC3.Append(' ');
            }
            stC3.Append('コ');
            text_costValueUnit.text = stC3.ToString();
            // Resets the builder for the held-amount text; without this, that text would start
            // with the cost padding.
            stC3.Length = 0;

            Debug.Log("CostType: " + storyInfo.CostType);
            // CostType 2 shows the event point balance; any other type shows evi.
            if (storyInfo.CostType == 2) {
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEventPoint.ToString();
            } else {
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEvi.ToString();
            }

            for (int i = 0; i < text_haveValue.text.Length * 2 + 1; i++) {
                stC3.Append(' ');
            }
            stC3.Append('コ');
            text_haveValueUnit.text = stC3.ToString();
            
	        button_eviRead.gameObject.SetActive(false);
	        button_OK.gameObject.SetActive(true);


           




            Open();
        }

        public override void Close() {
            filter.enabled = false;

            base.Close();
        }

        public void OnTapBack() {
            Close();
        }

        /// <summary>
        /// Makes the curtain block raycasts and raises its alpha by 0.033 per frame until it
        /// reaches 1; from alpha 0 this takes 31 frames.
        /// </summary>
        public IEnumerator Fadeout() {
            curtain.raycastTarget = true;
            Color diff = new Color(0f, 0f, 0f, 0.033f);

            while (curtain.color.a < 1.0f) {
                curtain.color += diff;
                yield return null;
            }
        }

        /// <summary>
        /// Covers the evi-read and cancel buttons only; button_OK is left as it is.
        /// </summary>
        public void setInteractable(bool flag) {
            button_eviRead.interactable = flag;
            button_cancel.interactable = flag;
        }
    }
}
