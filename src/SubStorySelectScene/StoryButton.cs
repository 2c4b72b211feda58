/*
 * Carries a StoryInfo. On tap, records itself as SelectedObjectManager's MStoryButton and opens
 * the mini-story window with that info.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class StoryButton : MonoBehaviour
    {
        //タグ、ID、数字を抱えさせる
        public StoryInfo mStoryInfo = new StoryInfo();

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Clears the shared MStoryButton reference whenever any story button is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            SelectedObjectManager.Instance.MStoryButton = null;
        }

        public void OnTap()
        {
            SelectedObjectManager.Instance.MStoryButton = gameObject;
            (WindowsManager.Instance.CtrlDic[(int) Window.MiniStory] as MiniStoryWindowCtrl).Open(mStoryInfo);
        }
    }
}
