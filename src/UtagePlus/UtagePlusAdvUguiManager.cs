/*
 * Routes left-button presses on the adventure UI by status. Backlog presses are ignored, and a
 * press with the message window hidden brings back the default view. In the default view, a press
 * either stops skip mode or, with the message window shown, is first offered to
 * UtagePlusGestureSystem before the page advances. Releases in the default view go to the same
 * gesture system so it can measure swipes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Utage;

namespace UtagePlus
{
    public class UtagePlusAdvUguiManager : AdvUguiManager
    {
        public override void OnPointerDown(BaseEventData data)
        {
            if ((data as PointerEventData).button != PointerEventData.InputButton.Left) return;

            switch (this.Status)
            {
                case AdvUiManager.UiStatus.Backlog:
                    break;
                case AdvUiManager.UiStatus.HideMessageWindow:
                    this.Status = AdvUiManager.UiStatus.Default;
                    break;
                case AdvUiManager.UiStatus.Default:
                    // While skipping, a tap only turns skip off; the page does not advance and the
                    // base handler is not called.
                    if (Engine.Config.IsSkip)
                    {
                        Engine.Config.ToggleSkip();
                        break;
                    }
                    else
                    {
                        if (this.IsShowingMessageWindow && !this.Engine.Config.IsSkip)
                        {
                            UtagePlusGestureSystem.Instance.OnPointerDown();
                            // The gesture state is read right after OnPointerDown: if this press
                            // completed a double tap, breaking out skips both the page advance and
                            // the base handler.
                            if (UtagePlusGestureSystem.Instance.MState ==
                                UtagePlusGestureSystem.State.DOUBLE_SUCCESS) break;
                            this.Engine.Page.InputSendMessage();

                        }



                        base.OnPointerDown(data as PointerEventData);
                        break;
                    }
            }
        }
        public void OnPointerUp(BaseEventData data)
        {
            if ((data as PointerEventData).button != PointerEventData.InputButton.Left) return;

            switch (this.Status)
            {
                case AdvUiManager.UiStatus.Backlog:
                    break;
                case AdvUiManager.UiStatus.HideMessageWindow:
                    break;

                case AdvUiManager.UiStatus.Default:
                    if (this.IsShowingMessageWindow && !this.Engine.Config.IsSkip)
                    {
                        UtagePlusGestureSystem.Instance.OnPointerUp();
                    }
                    break;
            }
        }
    }
}
