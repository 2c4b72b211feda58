/*
 * Window 10, shown before continuing to the next story. A story already read starts at once
 * through NovelAPIManager, while an unread one hands over to window 12 to confirm the cost. On
 * success the returned balances are stored, substory data is fetched and the novel scene is
 * loaded.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using multi;

namespace UtagePlus
{
    [RequireComponent(typeof(Animator))]
    public class UtagePlusUguiReadNext : WindowCtrl
    {
        [SerializeField]
        NovelAPIManager novelAPIManager;


        public override int id { get { return 10; } }

        bool isStoryRead { get { return SceneDataManager.Instance.NovelData.CurrentStory.IsRead == 1; } }

        public void OnTapContinueRead()
        {
            Close();
            if (isStoryRead)
            {
                novelAPIManager.StoryStartReading(OnFinish);
            }
            else
            {
                WindowsManager.Instance.CtrlDic[12].Open();
                this.Close();
            }
        }

        void OnFinish(JSONNode data)
        {
            // If the API check fails, the callback stops here and leaves balances and scene
            // unchanged.
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Novel))
                return;
            SceneDataManager.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
            // Unlike window 12, this window takes the event points directly from
            // player.eventPoint.
            SceneDataManager.Instance.PlayerData.CurEventPoint = data["player"]["eventPoint"].AsInt;
            Debug.Log("ストーリーのデータを書き込んだ");
            SubstoryDataSender.Fetch();
            SubstoryDataSender.characterIsSpecified = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.Novel);
        }

        public void OnTapBackSelect()
        {
            Debug.Log("ストーリーのデータを書き込んだ");
            SubstoryDataSender.Fetch();
            SubstoryDataSender.characterIsSpecified = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
        }
    }
}
