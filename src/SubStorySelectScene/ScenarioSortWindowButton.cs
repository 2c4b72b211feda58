/*
 * Opens the sort window on tap after locking the scenario window, unless the sort window's
 * animator is mid transition.
 */
using UnityEngine;

namespace SubStorySelectScene {
    public class ScenarioSortWindowButton : MonoBehaviour{

        public void OnTap() {

            ScenarioSortWindowCtrl scenarioSortWindowCtrl = WindowsManager.Instance.CtrlDic[8] as ScenarioSortWindowCtrl;

            // A tap during a transition is ignored and leaves the scenario window interactive.
            if (scenarioSortWindowCtrl.mAnimator.IsInTransition(0)) {
                return;
            }
            Debug.Log("ScenarioSortWindowButton Open");
            ScenarioWindowCtrl scenarioWindowCtrl = WindowsManager.Instance.CtrlDic[1] as ScenarioWindowCtrl;
            scenarioWindowCtrl.setInteractive(false);
            scenarioSortWindowCtrl.Open();
        }
    }

}
