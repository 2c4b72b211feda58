/*
 * Shows the confirmation prompt for a bulk purchase, using the total evi cost and story info that
 * the story window reports.
 */
using torretroLib;
using multi;

using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class BulkBuyConfirmWindowCtrl : WindowCtrl
    {
        [SerializeField]
        private Text eviText;

        public WindowAnimation win;
        public override int id { get { return (int)WindowId.bulkbuy_confirm; } }

        private int AllEviCost;

        public StoryInfo mStoryInfo = new StoryInfo();

        public void openConfirm()
        {
            StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[WindowId.story] as StoryWindowCtrl;
            // If the registered story window is not a StoryWindowCtrl, the prompt is neither
            // filled in nor opened.
            if (storyWindowCtrl == null) return;

            AllEviCost = storyWindowCtrl.checkEviCost();
            mStoryInfo = storyWindowCtrl.checkStoryInfo();

            // Rich-text color tags highlight the cost inside the question shown to the player.
            eviText.text = mStoryInfo.CostFileNameJpn + "を <color=#E8107BFF>" + AllEviCost + "</color> コ消費します\nよろしいですか？";

            win.WindowOpenAnimation();
        }

        public void OnTapBack()
        {
            win.WindowCloseAnimation();
        }

    }
}
