/*
 * A selectable thumbnail for one home-screen background. InitBtn records the background ID, starts
 * loading the matching "_home_bg_mini" image, and wires the button so that each click passes that
 * ID to the SelectType callback it was given.
 */
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

namespace TeamSelect
{
    public class BackgroundSelectBtn : SelectButtonObj
    {
        int bgID;
        [SerializeField]
        UIImage frame;

        public int BgID => bgID;

        protected override void Awake()
        {
            base.Awake();
        }


        public void InitBtn(SelectType selectType, int type)
        {
            bgID = type;
            StartCoroutine(this.GetImageWWW($"{type}_home_bg_mini"));

            button.onClick.AsObservable().Subscribe(_ =>
            {
                selectType(bgID);
            });
        }

        public void FramePermeation(bool isDisp)
        {
            frame.Permeation(isDisp);
        }
    }
}
