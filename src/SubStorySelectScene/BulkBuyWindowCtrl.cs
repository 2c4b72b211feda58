/*
 * Runs the window (id 14) for buying every episode of the selected scenario at once. Open turns on
 * the curtain, writes the scenario title, and fills the cost and owned-amount texts from the story
 * window kept in WindowsManager slot 2, then calls the base Open. The cost icon loads separately
 * from a cached asset bundle, so it can appear after the window opens. Close turns the curtain off
 * before calling the base Close.
 */
using System.Collections;
using System.Text;
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class BulkBuyWindowCtrl : WindowCtrl
    {
        [SerializeField]
        private RawImage mCurtainImage;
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
        private Text scenarioTitle;
        [SerializeField]
        private Image image_cost;

        public StoryInfo storyInfo = new StoryInfo();

        public override int id
        {
            get
            {
                return 14;
            }
        }

        public override void Start()
        {
            base.Start();

        }

        public override void Open()
        {
            setActiveCurtain(true);

            setTitle();

            setEviText();

            base.Open();
        }

        public override void Close()
        {
            setActiveCurtain(false);

            base.Close();
        }

        public void OnTapBack()
        {
            Close();
        }

        /// <summary>
        /// Loads the bundle at CachePath + file, takes the sprite named file + ".png", sizes the
        /// image to it and unloads the bundle while keeping the loaded sprite. It is started
        /// without waiting for it.
        /// </summary>
        private IEnumerator setResource(string file, Image image)
        {
            string path = "file://" + SceneDataManager.Instance.GameData.CachePath + file;

            using (var www = new WWW(path))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    var bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
                        image.SetNativeSize();
                        bundle.Unload(false);
                    }
                }
                else
                {
                    Debug.LogError("MiniStoryWindowCtrl: Fail to Load: " + file);
                }
            }
        }

        private void setActiveCurtain(bool isOn)
        {
            mCurtainImage.enabled = isOn;
        }

        private void setTitle()
        {
            // Title is the selected scenario's Japanese title plus a second line of fixed text.
            scenarioTitle.text = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.TitleJpn + "\n〜全話〜";
        }


        /// <summary>
        /// Fills the cost and owned lines. If slot 2 is not a StoryWindowCtrl, it returns early and
        /// the texts keep their earlier values.
        /// </summary>
        void setEviText()
        {
            StoryWindowCtrl storyCtrl = WindowsManager.Instance.CtrlDic[2] as StoryWindowCtrl;

            if (storyCtrl == null)
                return;

            StringBuilder sb = new StringBuilder();

            storyInfo = storyCtrl.checkStoryInfo();

            Debug.Log("CostFileNameJpn = " + storyInfo.CostFileNameJpn);

            text_costType.text = "消費" + storyInfo.CostFileNameJpn + "：";
            text_haveType.text = "所持" + storyInfo.CostFileNameJpn + "：";

            StartCoroutine(setResource(storyInfo.CostFileName, image_cost));

            int costValue = storyCtrl.checkEviCost();
            text_costValue.text = costValue.ToString();

            // Pads with two spaces per digit plus one before the unit character; a cost of 150 (3
            // digits) gives 7 spaces.
            for (int i = 0; i < text_costValue.text.Length * 2 + 1; i++)
                sb.Append(' ');

            sb.Append('コ');

            text_costValueUnit.text = sb.ToString();
            // Clears the builder so it can be reused for the owned amount.
            sb.Length = 0;

            Debug.Log("エビタイプ = " + storyInfo.CostType);

            // Cost type 2 shows the player's event points; any other type shows CurEvi.
            if (storyInfo.CostType == 2)
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEventPoint.ToString();
            else
                text_haveValue.text = SceneDataManager.Instance.PlayerData.CurEvi.ToString();

            for (int i = 0; i < text_haveValue.text.Length * 2 + 1; i++)
                sb.Append(' ');

            sb.Append('コ');

            text_haveValueUnit.text = sb.ToString();
        }
    }
}
