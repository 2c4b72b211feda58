/*
 * Applies the inspector-assigned mOrder to the scenario list window: it updates the sort button
 * sprite, stores the order, re-sorts, rebuilds the banners, then closes the sort window. The order
 * must be stored before Sort, because Sort reads mOrder.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class ScenarioSortButton : MonoBehaviour
    {
        [SerializeField] private ScenarioWindowCtrl.Order mOrder;

        public void OnTap()
        {
            (WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl)
                .setSortWindowButtonSprite(mOrder);
            (WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl).mOrder = mOrder;
            (WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl).Sort();
            (WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl).ReplaceContents();
            (WindowsManager.Instance.CtrlDic[(int) Window.ScenarioSortWindow] as ScenarioSortWindowCtrl).Close();
        }
    }
}
