/*
 * Sends the bulk-buy request for the selected scenario and applies the server's reply. OnTap posts
 * the scenario id and player uid to storyBulkBuyAPI, and OnFinish receives the response. If the
 * error check fails, OnFinish closes the confirm and bulk-buy windows. On success it copies the
 * new intimacy, evi and event point values into shared state, then opens the finish window.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;
using UnityEngine.Events;
using torretroLib;
using multi;

namespace SubStorySelectScene
{
    public class BulkBuyConfOKButton : MonoBehaviour
    {
        [SerializeField]
        private BulkBuyWindowCtrl bulkbuyWindowCtrl;
        [SerializeField]
        private BulkBuyConfirmWindowCtrl bulkbuyConfirmWindowCtrl;
        [SerializeField]
        private BulkBuyFinishWindowCtrl bulkBuyFinishWindowCtrl;

        public void OnTap()
        {
            WWWForm form = new WWWForm();
            JsonData data = new JsonData();
            // The scenario id is read from the currently selected scenario button, so a selection
            // must exist before tapping.
            data["scenarioId"] = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Id;
            Debug.Log("シナリオID = " + data["scenarioId"]);
            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", data.ToJson());
            StartCoroutine(NetworkManager.Post(OnFinish , form , "storyBulkBuyAPI", 0));
        }

        private void OnFinish(JSONNode data)
        {
            // A false result from the error check means the purchase failed, so both open windows
            // are closed and no local values change.
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
            {
                this.bulkbuyConfirmWindowCtrl.OnTapBack();
                this.bulkbuyWindowCtrl.OnTapBack();
                // Sets the button back to interactable so it can be tapped again after a failure.
                this.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
                return;
            }
            // シナリオの親愛度を更新
            SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy = data["story_bulk_buy"]["scenario_intimacy"].AsInt;
            SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
            // The stored event point is the server value minus the cost, e.g. eventPoint 120 and
            // costEventPoint 20 give 100.
            SceneDataManager.Instance.PlayerData.CurEventPoint = data["player"]["eventPoint"].AsInt - data["player"]["costEventPoint"].AsInt;

            this.bulkBuyFinishWindowCtrl.OpenWindow();
        }
    }
}
