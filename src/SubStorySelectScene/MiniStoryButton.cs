/*
 * Starts reading a mini story. It checks the player's evi against the cost that the mini story
 * window last stored, then asks the server to start reading the selected scenario and story. On
 * success it fades the window out and hands the story to the UTAGE starter. The ids come from the
 * buttons held by SelectedObjectManager, so a scenario and a story must already be selected before
 * OnTap runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using SimpleJSON;
using LitJson;
using torretroLib;
using multi;

namespace SubStorySelectScene {
    public class MiniStoryButton : MonoBehaviour {
        [SerializeField]
        private MiniStoryWindowCtrl mParent;
        [SerializeField]
        private UtageStarterCtrl utageStarter;
        [SerializeField]
        private SubStoryAudioManager BGM;

        private PlayerDataManager playerData;
        void Awake() {
            playerData = SceneDataManager.Instance.PlayerData;

        }
        /// <summary>
        /// Compares against MiniStoryWindowCtrl.Evi_need_num as set by its last Open; with too
        /// little evi it shows the shortage window with argument 2 and sends no request.
        /// </summary>
        public void Evi_Check() {
            if(playerData.CurEvi >= MiniStoryWindowCtrl.Evi_need_num)
            {
                OnTap();
            }
            else if(playerData.CurEvi < MiniStoryWindowCtrl.Evi_need_num) {

                PurchaseController.purchaseController.createShortageWindow(2);
                Debug.Log("エビの不足、こちら");

            }
        }

        public void OnTap() {
            // Stays disabled until OnFinish sees an error response, which turns it back on; a
            // successful response leaves it off.
            gameObject.GetComponent<Button>().interactable = false;
            WWWForm form = new WWWForm();

            JsonData param = new JsonData();

            param["scenarioId"] = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Id;
            param["storyId"] = SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo.Id;

            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", param.ToJson());
            Debug.Log("StartReading..");
            StartCoroutine(NetworkManager.Post(OnFinish, form,"storyStartReadingAPI"));
        }

        IEnumerator Fadeout(StoryInfo storyInfo) {
            yield return StartCoroutine(mParent.Fadeout());
            BGM.FadeOut(0.005f);
            Debug.Log("UTAGE_START Open");
            utageStarter.Open(SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo);
            mParent.GetComponent<CanvasGroup>().alpha = 0;
        }

        void OnFinish(JSONNode data) {
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home)) {
                mParent.OnTapBack();
                gameObject.GetComponent<Button>().interactable = true;
                mParent.setInteractable(true);
            } else {
                mParent.setInteractable(false);
                StoryInfo storyInfo = SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo;
                SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
                // When the response carries event_story_point, the stored event point is
                // event_point minus cost_event_point, e.g. 50 and 10 give 40.
                if (data["event_story_point"].AsObject != null) {
                    SceneDataManager.Instance.PlayerData.CurEventPoint = data["event_story_point"]["event_point"].AsInt - data["event_story_point"]["cost_event_point"].AsInt;
                }

                StartCoroutine(Fadeout(storyInfo));
            }
        }
    }
}
