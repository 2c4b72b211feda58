/*
 * Controls the window shown after a successful bulk purchase. OpenStory posts the selected
 * scenario to storyAPI and, without waiting for the reply, closes this window, the confirm window
 * and the bulk-buy window. OnFinish receives the storyAPI response. On an error it closes the
 * windows again. Otherwise it lets the story window rebuild itself from the data and closes its
 * bulk-buy state.
 */
using UnityEngine;
using torretroLib;
using LitJson;
using multi;
using SimpleJSON;
using UnityEngine.UI;
namespace SubStorySelectScene
{
    public class BulkBuyFinishWindowCtrl : WindowCtrl
    {
        [SerializeField]
        private WindowAnimation window;
        [SerializeField]
        private RawImage filter;
        [SerializeField]
        private BulkBuyWindowCtrl bulkBuyWindowCtrl;
        [SerializeField]
        private BulkBuyConfirmWindowCtrl bulkBuyConfirmWindowCtrl;


        public void OpenWindow()
        {
            window.WindowOpenAnimation();
        }

        public void OpenStory()
        {
            WWWForm form = new WWWForm();
            JsonData data = new JsonData();
            data["scenarioId"] = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Id;
            Debug.Log("senarioID : " + data["scenarioId"]);
            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", data.ToJson());
            // The request runs as a coroutine on this component, so the window closing below
            // happens before the response arrives.
            StartCoroutine(NetworkManager.Post(OnFinish, form, "storyAPI", 0));

            window.WindowCloseAnimation();
            ((BulkBuyConfirmWindowCtrl)WindowsManager.Instance.CtrlDic[WindowId.bulkbuy_confirm]).OnTapBack();
            bulkBuyWindowCtrl.Close();
        }

        public void OnFinish(JSONNode data)
        {
            // When the error check fails, the three windows are closed and the story window is not
            // touched.
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
            {
                window.WindowCloseAnimation();
                bulkBuyConfirmWindowCtrl.OnTapBack();
                bulkBuyWindowCtrl.Close();
                return;
            }
            StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[WindowId.story] as StoryWindowCtrl;
            if (storyWindowCtrl == null) return;

            // ResetWindow runs as a coroutine, so closeBulkBuy is called right after it starts,
            // not after it ends.
            StartCoroutine(storyWindowCtrl.ResetWindow(data));
            storyWindowCtrl.closeBulkBuy();

        }
    }
}
