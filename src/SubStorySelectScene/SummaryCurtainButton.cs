/*
 * Tapping the curtain re-enables the story window's buttons and closes the summary window, whose
 * Close re-enables them again.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class SummaryCurtainButton : MonoBehaviour
    {
        public void OnTapBack()
        {
            StoryWindowCtrl ctrl = (StoryWindowCtrl)WindowsManager.Instance.CtrlDic[2];
            ctrl.setInteractive(true);
            SummaryWindowCtrl ctrl2 = (SummaryWindowCtrl)WindowsManager.Instance.CtrlDic[9];
            ctrl2.Close();
        }
    }
}
