/*
 * Recognises two gestures on the message window, both only while
 * UtagePlusAdditionalConfig.Instance.IsSmartControl equals 1: a double tap toggles auto mode and a
 * horizontal swipe sets skip mode. Each press moves mState up one step. Update then either lets a
 * lone tap time out after MAX_DELAY seconds or, on reaching DOUBLE_SUCCESS, runs the toggle and
 * resets. Callers read MState right after OnPointerDown to tell whether that press completed a
 * double tap.
 */
using UnityEngine;
using DG.Tweening;
using Utage;
using UnityEngine.UI;
namespace UtagePlus
{
    public class UtagePlusGestureSystem : MonoBehaviour
    {
        /// <summary>
        /// Seconds a first tap waits for a second before the state falls back to READY_FIRST_TAP.
        /// </summary>
        private const float MAX_DELAY = 0.3f;

        public static UtagePlusGestureSystem Instance;
        [SerializeField]
        private Toggle mSkipToggle = null;
        [SerializeField]
        private Toggle mAutoToggle = null;
        private float delay;

        public enum State
        {
            READY_FIRST_TAP,
            READY_DOUBLE_TAP,
            DOUBLE_SUCCESS,
        }
        private State mState;
        private Vector3 mStartPos;

        public State MState
        {
            get
            {
                return this.mState;
            }
        }

        private void OnEnable()
        {
            if (Instance == null) Instance = this;
        }

        public void OnPointerDown()
        {

            if (UtagePlusAdditionalConfig.Instance.IsSmartControl != 1) return;
            mStartPos = Input.mousePosition;

            mState++;
            Debug.Log("now State :" + mState, this);
        }

        public void OnPointerUp()
        {

            if (UtagePlusAdditionalConfig.Instance.IsSmartControl != 1) return;
            Vector3 distanceV = Input.mousePosition - mStartPos;
            Debug.Log("distanceV = " + distanceV, this);
            // The swipe threshold is a third of the screen width, using integer division. On a
            // 1080-pixel screen it is 360, so a drag of more than 360 pixels right turns skip on
            // and more than 360 left turns it off.
            float area = Screen.width / 3;
            if (distanceV.x > area)
            {
                this.mSkipToggle.isOn = true;
                return;
            }
            else if (distanceV.x < -area)
            {
                mSkipToggle.isOn = false;
                return;
            }

        }
        void Update()
        {

            if (this.mState == State.READY_FIRST_TAP) return;
            if (this.mState == State.READY_DOUBLE_TAP)
            {
                delay += Time.deltaTime;
                if (delay > MAX_DELAY)
                {
                    delay = 0;
                    this.mState = State.READY_FIRST_TAP;
                    return;
                }
            }
            else if (this.mState == State.DOUBLE_SUCCESS)
            {
                this.OnDoubleTap();
                delay = 0;
                this.mState = State.READY_FIRST_TAP;
            }
        }

        private void OnDoubleTap()
        {
            Debug.Log("ok doubleTap", this);
            if (this.mAutoToggle.isOn)
            {
                this.mAutoToggle.isOn = false;
            }else
            {
                this.mAutoToggle.isOn = true;
            }
        }
        
    }
}
