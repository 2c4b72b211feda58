/*
 * Watches three invisible scrollbars for a hidden gesture: dragging each past 0.6 in the order
 * first, second, third toggles StageDataManager.isAutomaticPlay and turns sub-skill turns on.
 * Update advances the s1, s2, s3 progress flags. Any scrollbar crossed out of order calls Reset,
 * which zeroes all three values and flags. Crossing the first scrollbar starts the 4.2-second
 * TakeTime window, and if the sequence is incomplete by then, it resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameScene.Manager
{
    public class AutomaticPlayManager : MonoBehaviour
    {
        #region Field & Property
        /// <summary>
        /// Static, so once the gesture has succeeded it stays set for every instance, letting
        /// ResetButton toggle automatic play from then on.
        /// </summary>
        private static bool autoOn = false;

        [SerializeField] private Scrollbar scroll1 = default;
        [SerializeField] private Scrollbar scroll2 = default;
        [SerializeField] private Scrollbar scroll3 = default;

        private ColorBlock color = new ColorBlock();

        private bool s1 = false;
        private bool s2 = false;
        private bool s3 = false;

        /// <summary>
        /// Set only while Reset runs; Update returns early while it is true.
        /// </summary>
        private bool stop = false;
        #endregion

        #region Method
        private void Awake()
        {
            // Makes every transition color transparent, so with the clear Image color the
            // scrollbars still take input but stay invisible.
            color = default(ColorBlock);
            Color zero = new Color(0, 0, 0, 0);

            color.highlightedColor = zero;
            color.normalColor = zero;
            color.pressedColor = zero;
            color.disabledColor = zero;

            scroll1.colors = color;
            scroll1.gameObject.GetComponent<Image>().color = zero;

            scroll2.colors = color;
            scroll2.gameObject.GetComponent<Image>().color = zero;

            scroll3.colors = color;
            scroll3.gameObject.GetComponent<Image>().color = zero;
        }

        // Update is called once per frame
        void Update()
        {
            if (stop) return;
            // A scrollbar counts once dragged past 60% of its range; the s1 check stops it
            // triggering again each frame.
            if (scroll1.value > 0.6f && s1 == false)
            {
                if (s1 == false && s2 == false && s3 == false)
                {
                    s1 = true;
                    StartCoroutine(TakeTime());
                }
                else
                {
                    Reset();
                }
            }

            if (scroll2.value > 0.6f && s2 == false)
            {
                // The second stage is accepted only after the first, so dragging the second
                // scrollbar first clears everything.
                if (s1)
                {
                    s2 = true;
                }
                else
                {
                    Reset();
                }
            }

            if (scroll3.value > 0.6f && s3 == false)
            {
                if (s2)
                {
                    s3 = true;
                    SetAutomaticPlay();
                }
                else
                {
                    Reset();
                }
            }
        }

        private void Reset()
        {
            stop = true;
            scroll1.value = 0f;
            scroll2.value = 0f;
            scroll3.value = 0f;

            s1 = false;
            s2 = false;
            s3 = false;

            stop = false;
        }

        IEnumerator TakeTime()
        {
            yield return new WaitForSeconds(4.2f);
            // Example: the first is crossed at 0s, the second at 2s and the third never; at 4.2s
            // s3 is still false, so all three values drop back to 0.
            if (s1 == false || s2 == false || s3 == false)
            {
                Reset();
            }
        }

        private void SetAutomaticPlay()
        {
            SkillManager.skillMana.SetSubSkillTurn(true);
            Debug.LogError("sss");
            autoOn = true;

            // Toggles, so repeating the gesture turns automatic play off again.
            if (!StageDataManager.isAutomaticPlay)
            {
                StageDataManager.isAutomaticPlay = true;
            }
            else
            {
                StageDataManager.isAutomaticPlay = false;
            }

            Reset();
        }

        public void ResetButton()
        {
            Debug.LogError("sss");
            // Does nothing until the gesture has succeeded at least once.
            if (autoOn)
            {
                if (!StageDataManager.isAutomaticPlay)
                {
                    StageDataManager.isAutomaticPlay = true;
                }
                else
                {
                    StageDataManager.isAutomaticPlay = false;
                }
            }
        }
        #endregion
    }
}
