/*
 * Keeps the last awakened heart window in a static field and serves every call through it:
 * GetInstance initializes it when given an object and otherwise re-shows its window, while
 * IsFinished starts the close animation and hides the purchase curtain.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using multi;
using utage;

public class HeartWindow : Window
{
	public static HeartWindow heartWindow;

    private void Awake()
    {
		heartWindow = this;
    }

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public static HeartWindow GetInstance(GameObject obj, JSONNode data)
    {

        if (obj != null)
        {

            
            heartWindow.init(heartWindow, obj, data);
        }else if(obj == null)
        {
            //消去する
            if (heartWindow.window.activeSelf)
            {
                heartWindow.window.SetActive(false);
            }
            // Turning the window off before turning it on makes Unity rerun its disable and enable
            // callbacks even when it was already visible.
            heartWindow.window.SetActive(true);
        }


        return heartWindow;
    }

    

    public override bool IsFinished()
    {

        if (heartWindow.animator.isActiveAndEnabled)
        {
            heartWindow.animator.SetTrigger(CLOSE_WINDOW);
        }

		PurchaseController.purchaseController.Curtain.SetActive(false);

        return false;
    }

    public override void Move()
    {
        
    }
}
