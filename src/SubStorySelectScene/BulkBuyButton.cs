/*
 * Opens the bulk-buy window registered with the window manager when tapped.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class BulkBuyButton : MonoBehaviour
    {
        public void OnTap()
        {
            WindowsManager.Instance.CtrlDic[WindowCtrl.WindowId.bulkbuy].Open();
        }
    }
}
