/*
 * Closes the sort window without changing the order; the window's Close then sets the list's
 * banners interactive again.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class ScenarioSortCurtainButton : MonoBehaviour
    {
        public void OnTap()
        {
            ScenarioWindowCtrl list = WindowsManager.Instance.CtrlDic[(int) Window.list] as ScenarioWindowCtrl;
            list.setInteractive(false);

            (WindowsManager.Instance.CtrlDic[(int) Window.ScenarioSortWindow] as ScenarioSortWindowCtrl)
                .Close();
        }
    }
}
