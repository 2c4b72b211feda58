/*
 * Shows the selected scenario's summary text over a curtain image. Open turns the curtain on and
 * copies the summary into mText before the base open. Close turns the curtain off and re-enables
 * the story window's buttons, fetched from key 2, before the base close. The id of 9 matches the
 * key SummaryButton opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class SummaryWindowCtrl : WindowCtrl
    {
        [SerializeField]
        private RawImage mCurtainImage;
        [SerializeField]
        private Text mText;

        public override void Close()
        {
            setActiveCurtain(false);
            StoryWindowCtrl ctrl = (StoryWindowCtrl)WindowsManager.Instance.CtrlDic[2];
            ctrl.setInteractive(true);
            base.Close();
        }

        public void OnTapBack()
        {
            Close();
        }

        public override void Open()
        {
            setActiveCurtain(true);
            Debug.Log(SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Summary);
            mText.text = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Summary;
            base.Open();
        }

        private void setActiveCurtain(bool isOn)
        {
            mCurtainImage.enabled = isOn;
        }

        public override void Start()
        {
            base.Start();
        }

        public override int id =>  9;
    }
}
