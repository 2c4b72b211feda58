/*
 * An abstract base for dialog windows that can be chained through Next, with each subclass
 * supplying IsFinished and Move. The init overloads bind the object that CloseWindow later
 * destroys and wire the close and cancel buttons to shared handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace utage
{
    public abstract class Window : MonoBehaviour
    {

        protected const string CLOSE_WINDOW = "Close";

        protected Window curParttern;

        [SerializeField]
        protected Text text;

        [SerializeField]
        protected Button decitionButton;

        [SerializeField]
        protected Button cancelButton;

        [SerializeField]
        protected Button closeButton;

        protected GameObject window;

        protected Animator animator;

        /// <summary>
        /// The handlers call it on close or cancel and ignore its result.
        /// </summary>
        public abstract bool IsFinished();

        public abstract void Move();

        public Window Next
        {
            get { return curParttern; }
            set { curParttern = value; }
        }

        /// <summary>
        /// Works on the window argument, not on this: it binds obj, passes the data to the purchase
        /// manager, and wires the close button to the cancel handler when isCancel is true,
        /// otherwise to the close handler. This overload requires closeButton to be set.
        /// </summary>
        protected void init(Window window, GameObject obj, SimpleJSON.JSONNode data, bool isCancel = false)
        {
            window.window = obj;
            Debug.Log("data = " + data.ToString());
            PurchaseManager.purcheseMana.SetItemInfo(data);
            if (isCancel)
            {
                window.closeButton.onClick.AddListener(() => window.setCancelButton(window));
            }
            else
            {
                window.closeButton.onClick.AddListener(() => window.setCloseButton(window));
            }

        }

        /// <summary>
        /// Here closeButton may be absent, but cancelButton is wired unless isWarning is true, so
        /// non-warning windows need one.
        /// </summary>
        protected void init(Window window, GameObject obj, bool isWarning = false)
        {
            window.window = obj;
            if (window.closeButton != null)
            {
                window.closeButton.onClick.AddListener(() => window.setCloseButton(window));
            }
            if (!isWarning)
            {
                window.cancelButton.onClick.AddListener(() => window.setCancelButton(window));
            }
        }

        protected void setItems(SimpleJSON.JSONNode data)
        {
            PurchaseManager.purcheseMana.SetItemInfo(data);
        }

        /// <summary>
        /// Besides finishing the window, this clears the purchase controller's current window; the
        /// cancel handler leaves it set.
        /// </summary>
        protected void setCloseButton(Window window)
        {
            Debug.Log("closeButton");
            window.IsFinished();
            PurchaseController.purchaseController.CurWindow = null;
        }

        protected void setCancelButton(Window window)
        {
            Debug.Log("cancelButton");
            window.IsFinished();
        }

        /// <summary>
        /// Deactivates and then destroys the object bound by init, so init has to run first.
        /// </summary>
        protected virtual void CloseWindow()
        {
            Debug.Log("アニメーションがwindowを閉じた時");
            window.SetActive(false);
            Destroy(window.gameObject);
        }

    }
}
