/*
 * Confirmation window, with id 12, for spending currency to read the current story. Open fills the
 * title image and cost texts from SceneDataManager's current story and player data, loading images
 * from cached asset bundles in coroutines, then shows the window. Reading closes the window and
 * calls NovelAPIManager.StoryStartReading. Its callback stores the returned balances and loads the
 * novel scene, or reopens window 10 on an API error.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using multi;
using System.Text;
using Utage;

namespace UtagePlus
{
    public class UtagePlusUguiReadByEvi : WindowCtrl
    {
        [SerializeField]
        NovelAPIManager novelAPIManager;

        [SerializeField]
        Image image_storyTitle;

        [SerializeField]
        Image image_cost;

        [SerializeField]
        Text text_costType;

        [SerializeField]
        Text text_costValue;

        [SerializeField]
        Text text_costValueUnit;

        [SerializeField]
        Text text_haveType;

        [SerializeField]
        Text text_haveValue;

        [SerializeField]
        Text text_haveValueUnit;

        [SerializeField]
        RectTransform storytitle;

        public override int id { get { return 12; } }
        

        /// <summary>
        /// Each of these properties reads the current story again on every access, so they reflect
        /// whatever story SceneDataManager holds when Open runs.
        /// </summary>
        int StoryNo { get { return SceneDataManager.Instance.NovelData.CurrentStory.No; } }

        int StoryType { get { return SceneDataManager.Instance.NovelData.CurrentStory.Type; } }

        int StoryCostType { get { return SceneDataManager.Instance.NovelData.CurrentStory.CostType; } }

        int StoryCost { get { return SceneDataManager.Instance.NovelData.CurrentStory.Cost; } }

        string CostFileName { get { return SceneDataManager.Instance.NovelData.CurrentStory.CostFileName; } }

        string CostFileNameJpn { get { return SceneDataManager.Instance.NovelData.CurrentStory.CostFileNameJpn; } }

        int PlayerEventPoint { get { return SceneDataManager.Instance.NovelData.CurrentStory.PlayerEventPoint; } }

        IEnumerator setStoryTitle(string file)
        {
            // Loads an asset bundle named file from the local cache folder and takes the sprite
            // named file plus ".png" from it.
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file + ""))
            {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                if (bundle != null)
                {
                    image_storyTitle.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                    image_storyTitle.SetNativeSize();
                    // Unloading with false frees the bundle but keeps the loaded sprite, which the
                    // image still uses.
                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("UtagePlusUguiReadByEvi: ");
                    print("Fail to Load: " + file);
                }
            }
        }

        IEnumerator setResource(string file, Image image)
        {
            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file + ""))
            {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                if (bundle != null)
                {
                    image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("MiniStoryWindowCtrl: ");
                    print("Fail to Load: " + file);
                }
            }
        }

        public override void Open()

        {
            switch (StoryType)
            {
                // Types 1 and 4 use a numbered title padded to two digits, in a 260 by 63 box:
                // story 3 loads "story_title03". Types 2 and 3 use the shared ending title in a
                // narrower box.
                case 1:
                case 4:
                    storytitle.sizeDelta = new Vector2(260, 63);
                    StartCoroutine(setStoryTitle("story_title" + StoryNo.ToString("00")));
                    break;

                case 2:

                    StartCoroutine(setStoryTitle("story_ending"));
                    storytitle.sizeDelta = new Vector2(213, 63);
                    break;

                case 3:
                    
                    StartCoroutine(setStoryTitle("story_ending"));
                    storytitle.sizeDelta = new Vector2(213, 63);
                    break;

                // An unknown type starts no load and leaves the title as it was.
                default:
                    Debug.LogError("Not correct Type", this);
                    break;
            }
            // The sprite loads asynchronously, so this sizes to the sprite already set; setStoryTitle
            // resizes again once the new one is assigned.
            image_storyTitle.SetNativeSize();

            text_costType.text = "消費" + CostFileNameJpn + "：";
            text_haveType.text = "所持" + CostFileNameJpn + "：";
            StartCoroutine(setResource(CostFileName, image_cost));
            text_costValue.text = StoryCost.ToString();
            StringBuilder sb = new StringBuilder();
            // Pads the unit text with two spaces per digit plus one, so the unit glyph sits after
            // the number in its separate Text: a cost of 150 gives seven spaces before it.
            for (int i = 0; i < text_costValue.text.Length * 2 + 1; i++)
                sb.Append(' ');
            sb.Append('コ');
            text_costValueUnit.text = sb.ToString();

            // Clears the builder so the held-amount unit is built from scratch.
            sb.Length = 0;
            // Cost type 2 is paid in event points, so the held amount shown is the player's event
            // points; any other type shows evi.
            if (StoryCostType == 2)
            {
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEventPoint.ToString();
            }
            else
            {
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEvi.ToString();
            }
            for (int i = 0; i < text_haveValue.text.Length * 2 + 1; i++)
                sb.Append(' ');
            sb.Append('コ');
            text_haveValueUnit.text = sb.ToString();

            // The base Open runs only after every field is filled.
            base.Open();
        }
        public override void Close()
        {
            base.Close();
        }

        public void OnTapRead()
        {
            Close();
            novelAPIManager.StoryStartReading(OnFinish);
        }

        public void OnFinish(SimpleJSON.JSONNode node)
        {
            // On an API error no balance changes, and the previous window, id 10, opens again.
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(node, SceneState.UtageDialogue))
            {
                WindowsManager.Instance.CtrlDic[10].Open();
                return;
            }

            SceneDataManager.Instance.PlayerData.CurEvi = node["player"]["evi"].AsInt;
            // Event points left are the total minus this story's cost, both taken from the
            // response: 500 and 100 give 400.
            SceneDataManager.Instance.PlayerData.CurEventPoint = node["event_story_point"]["event_point"].AsInt - node["event_story_point"]["cost_event_point"].AsInt;
            SceneLoadManager.Instance.LoadNextScene(SceneState.Novel);
        }

        public void OnTapBack()
        {
            Close();
            WindowsManager.Instance.CtrlDic[10].Open();
        }
    }
}
