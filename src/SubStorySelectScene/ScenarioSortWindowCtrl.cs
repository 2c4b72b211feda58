/*
 * Shows the sort-order picker over the scenario list, behind a curtain image. Open highlights the
 * button matching the list's current mOrder. Close hides the curtain and re-enables the list's
 * banners, so any path that closes this window also restores interaction with the list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class ScenarioSortWindowCtrl : WindowCtrl
    {
        [SerializeField] private RawImage mCurtainImage;

        [SerializeField] private Button mSortByTimeButton;
        [SerializeField] private Button mSortByReverseTimeButton;
        [SerializeField] private Button mSortByRecommendButton;

        /// <summary>
        /// Each pair holds the normal sprite at index 0 and the highlighted sprite at index 1.
        /// </summary>
        [SerializeField] private Sprite[] mSortByTimeButtonImages = new Sprite[2];
        [SerializeField] private Sprite[] mSortByReverseTimeButtonImages = new Sprite[2];
        [SerializeField] private Sprite[] mSortByRecommendButtonImages = new Sprite[2];

        public override int id
        {
            get { return 8; }
        }

        /// <summary>
        /// The highlight is set before base.Open, so the window opens already showing the current
        /// order.
        /// </summary>
        public override void Open()
        {
            setActiveCurtain(true);
            HighLightNowSortButton();
            base.Open();
        }

        /// <summary>
        /// The list is looked up through WindowsManager on every close, so it must be registered
        /// under Window.list.
        /// </summary>
        public override void Close()
        {
            setActiveCurtain(false);

            ScenarioWindowCtrl list = WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl;
            list.setInteractive(true);
            base.Close();
        }

        //Curtainの表示/非表示
        private void setActiveCurtain(bool isOn)
        {
            mCurtainImage.enabled = isOn;
        }

        /// <summary>
        /// Order.New highlights mSortByTimeButton, Order.Old highlights mSortByReverseTimeButton
        /// and Order.Recommend highlights mSortByRecommendButton; the other two get their index 0
        /// sprite. Any other order value leaves all sprites unchanged.
        /// </summary>
        private void HighLightNowSortButton()
        {
            switch ((WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl).mOrder)
            {
                case ScenarioWindowCtrl.Order.New:
                    mSortByTimeButton.GetComponent<Image>().sprite = mSortByTimeButtonImages[1];
                    mSortByReverseTimeButton.GetComponent<Image>().sprite = mSortByReverseTimeButtonImages[0];
                    mSortByRecommendButton.GetComponent<Image>().sprite = mSortByRecommendButtonImages[0];
                    break;
                case ScenarioWindowCtrl.Order.Old:
                    mSortByTimeButton.GetComponent<Image>().sprite = mSortByTimeButtonImages[0];
                    mSortByReverseTimeButton.GetComponent<Image>().sprite = mSortByReverseTimeButtonImages[1];
                    mSortByRecommendButton.GetComponent<Image>().sprite = mSortByRecommendButtonImages[0];
                    break;
                case ScenarioWindowCtrl.Order.Recommend:
                    mSortByTimeButton.GetComponent<Image>().sprite = mSortByTimeButtonImages[0];
                    mSortByReverseTimeButton.GetComponent<Image>().sprite = mSortByReverseTimeButtonImages[0];
                    mSortByRecommendButton.GetComponent<Image>().sprite = mSortByRecommendButtonImages[1];
                    break;
            }
        }
    }
}
