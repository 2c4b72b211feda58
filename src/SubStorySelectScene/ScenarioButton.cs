/*
 * Opens the story list for one scenario. A tap records this button as the selected scenario, sets
 * the novel's scenario title, locks the scenario window and posts the scenario id to storyAPI. The
 * response either unlocks everything on error or opens the story window with the data and hides
 * windows 1 and 4.
 */
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using LitJson;
using SimpleJSON;
using multi;

namespace SubStorySelectScene {
    public class ScenarioButton : MonoBehaviour {
        /* 表示するサブシナリオ情報 */
        public ScenarioInfo MScenarioInfo = new ScenarioInfo();

        /* 新着アイコン */

        public Image MIsNewImage;
        /// <summary>
        /// Static, so one pending tap blocks every scenario button; cleared at once on an error
        /// response, or by the timer after a successful one.
        /// </summary>
        static bool mIsRunning;	//重複タップの防止

        public void OnDestroy() {
            // Clears the selection even if another button was selected; MiniStoryButton reads the
            // scenario id through this reference.
            SelectedObjectManager.Instance.MScenarioButton = null;
        }

        public void OnTap() {
            if (mIsRunning) {
                return;
            }
            mIsRunning = true;

            SelectedObjectManager.Instance.MScenarioButton = gameObject;

            WWWForm form = new WWWForm();

            JsonData param = new JsonData();

            param["scenarioId"] = MScenarioInfo.Id;

            Debug.Log("senarioID : " + MScenarioInfo.Id);

            // Looks up the title by scenario id in scenarioPath before the request is sent.
            SceneDataManager.Instance.NovelData.ScenarioTitle = SceneDataManager.Instance.NovelData.scenarioPath[MScenarioInfo.Id];
            Debug.Log("senarioTitle : " + SceneDataManager.Instance.NovelData.ScenarioTitle);

            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", param.ToJson());

            ScenarioWindowCtrl scenarioWindowCtrl = WindowsManager.Instance.CtrlDic[1] as ScenarioWindowCtrl;
            scenarioWindowCtrl.setInteractive(false);

            StartCoroutine(NetworkManager.Post(OnFinish, form, "storyAPI"));
        }
        
        public void OnFinish(JSONNode data) {

            // A failing check means an error response: the flag and the scenario window are
            // released and nothing opens.
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home)) {
                mIsRunning = false;

                ScenarioWindowCtrl scenarioWindowCtrl = WindowsManager.Instance.CtrlDic[1] as ScenarioWindowCtrl;
                scenarioWindowCtrl.setInteractive(true);
                return;
            }
            Debug.Log(data);
            // The timer fires once on a thread-pool thread, resets the static flag and is then
            // disposed.
            System.Timers.Timer mtimer = new System.Timers.Timer();
            mtimer.AutoReset = false;
            mtimer.Elapsed += new System.Timers.ElapsedEventHandler(OnElapsedTimersTimer);
            // The interval is in milliseconds, so taps stay blocked for half a second after a good
            // response.
            mtimer.Interval = 500;
            mtimer.Start();

            StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[2] as StoryWindowCtrl;
            // If the story window is still animating, the response is dropped, nothing opens and
            // the scenario window becomes interactive again.
            if (storyWindowCtrl.mAnimator.IsInTransition(0)) {
                (WindowsManager.Instance.CtrlDic[1] as ScenarioWindowCtrl).setInteractive(true);
                return;
            }

            StartCoroutine(storyWindowCtrl.Open(data));
            WindowsManager.Instance.CtrlDic[1].Hide(true);

            WindowsManager.Instance.CtrlDic[4].Hide(true);
        }

        private static void OnElapsedTimersTimer(object sender, System.Timers.ElapsedEventArgs e) {
            mIsRunning = false;
            ((System.Timers.Timer)sender).Dispose();
        }
    }

}
