/*
 * Adds a slide-out side menu, an auto-mode icon, and home and error dialogs to the Utage main game
 * screen. The menu rectangle tweens on its anchored x between OpenPos and HidePos. The mSankaku
 * toggle is set on whenever code hides the menu, so closing the screen, opening the backlog or
 * going home leaves the menu tucked away.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;
using DG.Tweening;
using DG.Tweening.Core;

namespace UtagePlus
{
    public class UtagePlusUguiMainGame : UtageUguiMainGame
    {
        private const float HidePos = 245f;
        private const float OpenPos = 000f;

        [SerializeField]
        private AdvUguiMessageWindow advUguiMessageWindow;

        [SerializeField]
        private Toggle mSankaku;

        [SerializeField]
        private Button mHomeButton;

        [SerializeField]
        private UtagePlusUguiBackHome mUtagePlusUguiBackHome;

        [SerializeField]
        private UtagePlusUguiError mUtagePlusUguiError;

        [SerializeField]
        private RectTransform mNew_Menu;

        [SerializeField]
        [Header("画像")]
        private Sprite[] AutoSprite;
        [SerializeField]
        private Image AutoImg;

        /// <summary>
        /// Points at the most recent instance to run Awake; new hides the base class's static field
        /// of the same name.
        /// </summary>
        public new static UtagePlusUguiMainGame action;
        void Awake()
        {
            action = this;
        }


        public override void Close()
        {
            QuickHideMenu();
            base.Close();
        }
        /// <summary>
        /// 更改渲染
        /// </summary>
        /// <param name="isOn"></param>
        public override void OnTapAuto(bool isOn)
        {
            // The icon index is 0 when auto is off and 1 when on, so AutoSprite needs at least two
            // entries.
            base.OnTapAuto(isOn);
            // 是否选中状态
            AutoImg.sprite = AutoSprite[isOn == false ? 0 : 1];
        }


        public override void OnTapSkip(bool isOn)
        {
            base.OnTapSkip(isOn);

        }

        public void OnTapBackLog()
        {
            QuickHideMenu();
            this.advUguiMessageWindow.OnTapBackLog();
        }



        private void QuickHideMenu()
        {
            mSankaku.isOn = true;
            this.mNew_Menu.DOAnchorPosX(HidePos, 1, false).SetEase(Ease.InOutQuart);
        }
        public void OnTapSankaku(bool isHide)
        {
            this.mNew_Menu.DOAnchorPosX(((!isHide) ? OpenPos : HidePos), 0.5f, false).SetEase(Ease.OutQuart);

        }

        public void OnTapHome()
        {
            this.Close();
            this.mUtagePlusUguiBackHome.Open();
        }
        
        public void IsError()
        {
            this.mUtagePlusUguiError.Open();
        }



    }
}
