/*
 * Controls the story button: if story data has finished loading or the "istutorial" pref is 1, it
 * goes straight to scenario select; otherwise it opens a download prompt whose buttons load the
 * download scene or close the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using torretroLib;
using multi;
namespace utage
{
    public class StoryDownloadWin : MonoBehaviour 
    {
        public WindowAnimation downloadWin;

        void Start()
        {

        }

        public void StoryButtonClicked()
        {
            if (SceneDataManager.Instance.PlayerData.isUtageLoadEnd == 1 || PlayerPrefs.GetInt("istutorial") == 1)
            {
                SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
            }
            else
            {
                // Init runs before the open animation so that the window starts each time from its
                // initial state.
                downloadWin.Init();
                gameObject.SetActive(true);
                downloadWin.WindowOpenAnimation();
            }
        }

        public void GoDownLoad()
        {
            SceneLoadManager.Instance.LoadNextScene(SceneState.UtageDialogue);
        }
        public void Canceled()
        {
            downloadWin.WindowCloseAnimation();
        }
    }

}
