/*
 * A two-state toggle button. Each click flips between sprites 0 and 1 and reports its configured
 * ChangeBtnType, together with the new index, to the delegate passed to ChangeDisp.
 */
using UnityEngine;
using multi;
using UnityEngine.UI;
using UniRx;

namespace TeamSelect
{
    public class ChangeButton : EasingUIImage
    {
        [SerializeField]
        Button button;
        [SerializeField]
        Sprite[] images;
        [SerializeField]
        MemberScreen.ChangeBtnType type;

        int index;

        public delegate void changeDisp(MemberScreen.ChangeBtnType type, int index);

        public ChangeButton()
        {

        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// The argument is never read, and the result depends only on the stored index: 0 becomes 1
        /// and any other value becomes 0.
        /// </summary>
        int changeSprite(int flag)
        {
            index = index == 0 ? 1 : 0;
            image.sprite = images[index];
            return index;
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice makes every click toggle twice
        /// and invoke change twice.
        /// </summary>
        public void ChangeDisp(changeDisp change)
        {
            var btnUpdateAsObservable = button.onClick.AsObservable();

            btnUpdateAsObservable.Subscribe(_ =>
            {
                change(type, changeSprite(index));
            });
        }
    }
}
