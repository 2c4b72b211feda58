/*
 * Confirmation dialog for returning home from a story. Yes fetches substory data, sets
 * SubstoryDataSender.characterIsSpecified and loads the scenario-select scene, while No closes the
 * dialog and reopens the main game UI.
 */
using UnityEngine;
using UnityEngine.UI;
using multi;

namespace UtagePlus
{
    [RequireComponent(typeof(Animator))]
    public class UtagePlusUguiBackHome : WindowCtrl
    {

        [SerializeField]
        private UtagePlusUguiMainGame mUtagePlusMainGame;

        public int Id
        {
            get
            {
                return 11;
            }
        }

        public void OnTapYes()
        {
            Debug.Log("ストーリーのデータを書き込んだ");
            SubstoryDataSender.Fetch();
            SubstoryDataSender.characterIsSpecified = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
        }
        public void OnTapNo()
        {
            this.Close();
            this.mUtagePlusMainGame.Open();
        }
        void OnOpen()
        {
        }

        void OnClose()
        {
        }
    }
}
