/*
 * Window that shows one gallery still at full size with a slide-in menu. Tapping the image toggles
 * the menu between its up and down animator states. Back re-enables the gallery's buttons and
 * closes the window. Save hides the buttons, captures the screen to a temporary file, and once
 * that file exists passes its path to an Android plugin object; DidImageWriteToAlbum deletes the
 * file on success, and ShowButton also restores the buttons after two seconds.
 */
using System;
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class FrontImageWindowCtrl : WindowCtrl
    {
        [SerializeField]
        private MenuAnimation mMenuAnimation;

        /// <summary>
        /// Static, so every instance shares the plugin object created by the most recent Awake.
        /// </summary>
        static AndroidJavaObject m_plugin;

        public Image mFrontImage;

        public AudioPlayer successSE;

        public UnityEngine.UI.Text debugLog;

        AndroidJavaObject activityContext;

        private bool isButtonShowing = true;
        private string temporaryScreenshotPath;

        public GameObject exitButton;
        public GameObject saveButton;

        public override int id {
            get {
                return (int)WindowsManager.WindowsID.FrontImageWindow;
            }
        }

        void Awake () {
            // OnTapSave only uses the plugin when this left it non-null.
            m_plugin = new AndroidJavaObject ("com.colyinc.standMyHeroes.SaveSceenshot");
            Debug.Log ("loadLiab");
        }

        public void OnTapFrontImage () {
            // A nonzero transition time on layer 0 means a transition is running, so the tap is
            // ignored; otherwise the menu goes from Up to Down or from Down to Up.
            Animator anim = this.mMenuAnimation.gameObject.GetComponent<Animator>();

            // トランジション中でなければタップを認める
            if (anim.GetAnimatorTransitionInfo(0).normalizedTime != 0f)
                return;

            AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName("Base.G_Menu_Up")) {
                mMenuAnimation.Down();
            } else if (anim.GetCurrentAnimatorStateInfo(0).IsName("Base.G_Menu_Down")) {
                mMenuAnimation.Up();
            }
        }

        /// <summary>
        /// Re-enables the gallery buttons that StillButton disabled before opening this window,
        /// then lowers the menu and closes.
        /// </summary>
        public void OnTapBack () {
            ( (GalleryWindowCtrl) WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.GalleryWindow] ).setInteractive (true);
            mMenuAnimation.Down ();
            Close ();
        }

        void DidImageWriteToAlbum(string errorDescription) {
            // A null or empty description means success, so the temporary screenshot is deleted;
            // the buttons are shown again in either case.
            if (string.IsNullOrEmpty(errorDescription)) { // エラーが起きてない場合
                Debug.Log(">>>>> Image have been Written To Album Successfully.");
                Debug.Log(">>>>> Delete Temporary Screenshot.");
                File.Delete(this.temporaryScreenshotPath);
            } else {
                Debug.Log(">>>>> An Error Occured. Error Description is..." + errorDescription);
            }
            exitButton.SetActive(true);
            saveButton.SetActive(true);
        }

        private IEnumerator WaitUnilSavedScreenshot(Action callback) {
            while(!File.Exists(this.temporaryScreenshotPath)) {
                Debug.Log("Marlo!!! ScreenShot have not been saved");
                yield return null;
            }
            Debug.Log("Marlo!!! ScreenShot have been saved");
            callback();
        }

        public void OnTapSave () {
            string temporaryScreenshotDirectory = "images";
            string saveFileName = "screenshot.png";
            string path = Path.Combine(temporaryScreenshotDirectory, saveFileName);
            // On mobile, a capture given a bare file name is written under persistentDataPath, so
            // this is where the file is expected to appear.
            this.temporaryScreenshotPath = Application.persistentDataPath + "/" + saveFileName;

            exitButton.SetActive(false);
            saveButton.SetActive(false);
            isButtonShowing = false;

            Application.CaptureScreenshot(saveFileName);

            // Restores the buttons after two seconds even if no save result arrives.
            StartCoroutine(ShowButton());

            AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            activityContext = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");  //  Getting the Activity context object
            AndroidJavaObject appContext = activityContext.Call<AndroidJavaObject>("getApplicationContext");

            // The context is set first, and setImage is sent only after polling finds the file, so
            // the plugin receives the path once the file is on disk.
            if (m_plugin != null) {
                m_plugin.Call ("setContext", appContext);
                StartCoroutine(WaitUnilSavedScreenshot(() => {
                    m_plugin.Call("setImage", this.temporaryScreenshotPath);
                }));
            }
        }

        private IEnumerator ShowButton()
        {
            yield return new WaitForSeconds (2f);
    		if (!exitButton.activeInHierarchy)
            {
    			exitButton.SetActive (true);
    		}
            if (!saveButton.activeInHierarchy)
            {
                saveButton.SetActive (true);
            }
        }
        /// <summary>
        /// Toggles the menu, waits one second, captures the screen, then waits up to about ten
        /// seconds of frame time for the file, reporting failure or success in debugLog.
        /// </summary>
        private IEnumerator CaptureScreenshot (string filename) {
            var elapsed = 0f;
            var timeoutTime = 10f;

            var path = System.IO.Path.Combine (Application.persistentDataPath, filename);

            OnTapFrontImage ();
            debugLog.text = string.Empty;

            yield return new WaitForSeconds (1f);
            // Mobile players get the bare name, which is written under persistentDataPath; other
            // platforms get the full path, so both cases match the polled path.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                Application.CaptureScreenshot (filename);
            else
                Application.CaptureScreenshot (path);

            while (!System.IO.File.Exists (path))
            {
                if (elapsed > timeoutTime)
                {
                    Debug.Log ("falied to save screenshot");
                    debugLog.text = "falied to save screenshot";
                    yield break;
                }

                elapsed += Time.deltaTime;
                yield return null;
            }

            successSE.AudioPlay ();
            Debug.Log ("save success!");
            debugLog.text = "save success!";

        }
    }
}
