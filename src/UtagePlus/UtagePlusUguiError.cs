/*
 * Error dialog with one way out: OnTapYes fetches substory data, sets
 * SubstoryDataSender.characterIsSpecified and loads the scenario-select scene. Its Id is 11, the
 * same value UtagePlusUguiBackHome returns.
 */
using UnityEngine;
using UnityEngine.UI;
using multi;




namespace UtagePlus
{
    [RequireComponent(typeof(Animator))]
    public class UtagePlusUguiError : WindowCtrl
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
            SubstoryDataSender.Fetch();
            SubstoryDataSender.characterIsSpecified = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);

        }
        void OnOpen()
        {
        }

        void OnClose()
        {
        }
    }
}
