using UnityEngine;
using DG.Tweening;
namespace UtagePlus
{
    [RequireComponent(typeof(Animator))]
    public class UtagePlusUguiReview : WindowCtrl
    {

        /// <summary>
        /// Not serialized or assigned here, so OnTapNo depends on it being set elsewhere.
        /// </summary>
        private UtagePlusUguiReadNext mUtagePlusUguiEndStory;

        public void OnTapYes()
        {
            Debug.Log("通信開始", this);
        }
        public void OnTapNo()
        {
            this.mUtagePlusUguiEndStory.Open();
            this.Close();
        }
        void OnOpen()
        {
        }

        void OnClose()
        {
        }
    }
}
