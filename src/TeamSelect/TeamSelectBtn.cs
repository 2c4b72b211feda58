/*
 * A party tab button. On click it plays a squash tween, shows the selected sprite and passes its
 * partyType to the callback, which is how TeamScreen learns which party was tapped.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;
using torretroLib;

namespace TeamSelect {
    public class TeamSelectBtn : multi.SelectButtonObj {
        public int partyType;
        protected override void Awake() {
            base.Awake();
        }
        /// <summary>
        /// Makes the disabled state use the default color.
        /// </summary>
        public override void FadeIn() {
            var cols = button.colors;
            cols.disabledColor = defalutColor;
            button.colors = cols;
            Debug.Log(("UI Btnのフェードイン"));
        }
        public override void InitBtn(SelectType selectType) {
            // The tweens run in sequence: Y scales up to 1.1, back to 1, then X shrinks to 0.9,
            // the same width OnBtn applies.
            button.onClick.AsObservable().Subscribe(_ => {
                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(image.rectTransform.DOScaleY(1.1f, 0.15f).SetEase(Ease.OutBack));
                mySequence.Append(image.rectTransform.DOScaleY(1f, 0.15f).SetEase(Ease.InSine));
                mySequence.Append(image.rectTransform.DOScaleX(0.9f, 0.1f).SetEase(Ease.Linear));
                image.sprite = btnImg[1];
                selectType.Invoke(partyType);
            });
        }
        /// <summary>
        /// Shows the selected look without invoking the callback.
        /// </summary>
        public void OnBtn() {
            image.rectTransform.DOScaleX(0.9f, 0.1f).SetEase(Ease.Linear);
            image.sprite = btnImg[1];
        }
    }
}
