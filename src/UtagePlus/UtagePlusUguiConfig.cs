/*
 * Extends the Utage config screen with a smart-control setting and a message-window preview, and
 * mirrors the chosen values into UtagePlusAdditionalConfig so they are stored in PlayerPrefs.
 * Loading sets the sliders from the engine config with isInit cleared. Leaving the screen through
 * OnTapBack saves the slider values, then pushes them back through the property setters.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace UtagePlus
{
    [AddComponentMenu("Utage/TemplateUI/Config")]
    public class UtagePlusUguiConfig : UtageUguiConfig
    {
        [SerializeField]
        Slider sliderSmartControl;

        [SerializeField]
        Image mImageSmartControl;

        [SerializeField]
        Sprite[] mOnOff;

        [SerializeField]
        Image mPreviewWindow;

        public float IsSmartControl
        {
            get
            {
                return UtagePlusAdditionalConfig.Instance.IsSmartControl;
            }

            set
            {


                // The value is truncated to an int and used as an index into mOnOff, so it must
                // lie within the array's range; 1.0 picks mOnOff[1].
                mImageSmartControl.sprite = mOnOff[(int)value];
                UtagePlusAdditionalConfig.Instance.IsSmartControl = (int)value;
            }
        }

        protected override void LoadValues()
        {
            Debug.Log("<color=\"red\"> Load UGUI Config Values </color>");
            // Clearing isInit while the sliders are set makes setters that check IsInit, such as
            // the transparency override below, ignore the resulting changes until loading
            // finishes.
            this.isInit = false;
            UtagePlusAdditionalConfig.Instance.LoadData();
            this.sliderMessageWindowTransparency.value = Config.MessageWindowTransparency;
            this.sliderBgmVolume.value = Config.BgmVolume;
            this.sliderSeVolume.value = Config.SeVolume;
            this.sliderVoiceVolume.value = Config.SeVolume;
            this.sliderMessageSpeed.value = Config.MessageSpeed;
            this.sliderAutoBrPageSpeed.value = Config.AutoBrPageSpeed;

            this.sliderSmartControl.value = 0;

            this.isInit = true;
        }


        public override float MessageWindowTransparency
        {
            set
            {
                if (!IsInit) return;

                // The preview keeps its RGB and takes the inverse of transparency as its alpha: a
                // transparency of 0.3 gives alpha 0.7.
                this.mPreviewWindow.color = new Color(mPreviewWindow.color.r, mPreviewWindow.color.g, mPreviewWindow.color.b, 1 - value);

                Config.MessageWindowTransparency = value;
            }
        }

        //イベントハンドラ
        [ContextMenu("OnTapBack")]
        public override void OnTapBack()
        {

            base.OnTapBack();

            UtagePlusAdditionalConfig.Instance.MessageSpeed = this.sliderMessageSpeed.value;
            UtagePlusAdditionalConfig.Instance.AutoBrPageSpeed = this.sliderAutoBrPageSpeed.value;
            UtagePlusAdditionalConfig.Instance.MessageWindowTransparency = this.sliderMessageWindowTransparency.value;
            UtagePlusAdditionalConfig.Instance.BgmVolume = this.sliderBgmVolume.value;
            UtagePlusAdditionalConfig.Instance.SeVolume = this.sliderSeVolume.value;

            // Smart control is stored as 0 here, whatever the slider shows.
            UtagePlusAdditionalConfig.Instance.IsSmartControl = 0;

            UtagePlusAdditionalConfig.Instance.SaveData();

            this.BgmVolume = this.sliderBgmVolume.value;
            this.SeVolume = this.sliderSeVolume.value;
            this.VoiceVolume = this.sliderSeVolume.value;
            this.MessageWindowTransparency = this.sliderMessageWindowTransparency.value;
            this.AutoBrPageSpeed = this.sliderAutoBrPageSpeed.value;
            this.MessageSpeed = this.sliderMessageSpeed.value;

        }
    }
}
