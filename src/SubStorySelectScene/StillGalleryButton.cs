/*
 * On tap, disables its own button, then opens the window registered under Window.StillGallery.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class StillGalleryButton : MonoBehaviour
    {
        public void OnTap()
        {
            GetComponent<Button>().interactable = false;
            WindowsManager.Instance.CtrlDic[(int) Window.StillGallery].Open();
        }
    }
}
