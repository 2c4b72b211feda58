/*
 * When tapped, disables its own button and opens the window stored at key 9.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class SummaryButton : MonoBehaviour
    {
        public void OnTap()
        {
            GetComponent<Button>().interactable = false;
            WindowsManager.Instance.CtrlDic[9].Open();
        }
    }
}
