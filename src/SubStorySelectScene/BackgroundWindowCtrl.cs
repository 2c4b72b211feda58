/*
 * Background window controller whose Open stores the given number as its ViewState and fires the
 * animator's isOpen trigger.
 */
namespace SubStorySelectScene
{
    /// <summary>
    /// サブストーリー選択画面の背景ウィンドウ（WindowsManager.CtrlDic の id 4）。
    /// Open(int) に ViewState を渡して、キャラクター一覧用かシナリオ選択用かを切り替える。
    /// </summary>
    public class BackgroundWindowCtrl : WindowCtrl
    {
        public ViewState State;

        public override int id
        {
            get { return (int)CtrlType.BACKGROUND; }
        }

        public override void Open(int state)
        {
            State = (ViewState)state;
            mAnimator.SetTrigger("isOpen");
        }
    }
}
