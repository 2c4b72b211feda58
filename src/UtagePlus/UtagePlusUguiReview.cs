/*
 * A review dialog: tapping no reopens the linked read-next window and closes this one, while
 * tapping yes only logs a message.
 */
using UnityEngine;
using DG.Tweening;
namespace UtagePlus
{
    [RequireComponent(typeof(Animator))]
    public class UtagePlusUguiReview : WindowCtrl
    {

        /// <summary>
        /// Set in the Inspector; if left unassigned, OnTapNo throws before closing this window.
        /// </summary>
        [SerializeField]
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
