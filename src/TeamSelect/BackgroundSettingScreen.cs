/*
 * Lets the player pick a home-screen background from a grid of thumbnails, preview it, and confirm
 * the change with the server. Init must run first: it loads the background master table into
 * bgTable and builds rows of three BackgroundSelectBtn objects, each of which reports clicks to
 * Select. Select shows the preview button and fills in the confirmation text. When the preview's
 * show animation ends, OnComplete opens the window after a delay unless it is already open.
 * Decision sends HomeBackgroundAPI, and callBack stores the chosen ID in PlayerPrefs under "bgId"
 * and resets every thumbnail frame.
 */
using api;
using torretroLib;
using multi;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
    public class BackgroundSettingScreen : TeamSelectScreenController
    {
        [SerializeField]
        Transform parent;
        EasingUIBtn choiceBg;
        [SerializeField]
        EasingWindow window;
        Transform[] parents;
        PartyListAPI.BackgroundList[] bgList;
        BackgroundSelectBtn[] bgSelectBtn;
        /// <summary>
        /// Guards against opening the window twice. OnClick and selectWindowOpen both check it
        /// before opening, and Cancel and callBack clear it.
        /// </summary>
        bool windowDisp = false;
        int backGroundID;
        /// <summary>
        /// Keyed by master Id and filled once in init. Add throws if the table holds a repeated Id,
        /// and Select throws KeyNotFoundException for an ID missing here.
        /// </summary>
        readonly Dictionary<int, BackgroundMaster> bgTable = new Dictionary<int, BackgroundMaster>();
        protected override void Awake()
        {
            base.Awake();

            window.easingBtn[0].Decision(Cancel);
            window.easingBtn[1].Decision(Decision);

            EasingUIBtn returnBtn = (EasingUIBtn)easingObject[0];
            returnBtn.Decision(ReturnBtnDecision);

            choiceBg = (EasingUIBtn)easingObject[1];
            choiceBg.Decision(OnClick);
        }

        void saveState(string saveData, int _value)
        {
            PlayerPrefs.SetInt(saveData, _value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns -1 when no background has been saved under this key yet.
        /// </summary>
        int loadState(string saveData) => PlayerPrefs.GetInt(saveData, -1);



        public void ReturnBtnDecision()
        {
            Debug.Log("Return");
            PlayeSE(SeType.WindowClose);
            ScreenManager.Instance.ChangeBackgroundScreen(false);
        }

        public void Decision()
        {
            Debug.Log("Decison");
            PlayeSE(SeType.Decision);
            SceneDataManager.Instance.NowLoadingAppear();
            // The screen waits for the server: callBack runs with the response, and the saved
            // state changes only there.
            new api.HomeBackgroundAPI(backGroundID).Issue(callBack);
        }

        void callBack(string result)
        {
            Debug.Log($"result : {result}");
            windowDisp = false;
            // Saved before the loop because the loop reads the ID back through loadState. Only the
            // matching button gets FramePermeation(false), and every other button gets true.
            saveState("bgId", backGroundID);
            for (int i = 0; i < bgList.Length; i++)
            {
                if (bgList[i].id == loadState("bgId"))
                {
                    bgSelectBtn[i].FramePermeation(false);
                }
                else
                {
                    bgSelectBtn[i].FramePermeation(true);
                }
            }

            // Passing false hides the preview, and OnComplete ignores the hide case, so no delayed
            // reopen starts.
            choiceBg.Scale_AlphaTrans(OnComplete, false, 0.3f);
            StartCoroutine(window.WindowClose());

        }

        public void Cancel()
        {
            Debug.Log("Cancel");
            windowDisp = false;

            choiceBg.Scale_AlphaTrans(OnComplete, false, 0.3f);
            
            StartCoroutine(window.WindowClose());

        }

        public override void Init()
        {
            StartCoroutine(init());
        }

        System.Collections.IEnumerator init()
        {
            BackgroundTable backgroundList = new BackgroundTable();
            yield return StartCoroutine(backgroundList.Load(this));
            foreach (var bg in backgroundList.All)
            {
                bgTable.Add(bg.Id, bg);
            }

            bgList = TeamListAPIManager.Instance.BackgroundList();
            var length = bgList.Length;
            Debug.Log($"length : {length}");
            // Three thumbnails go in each row. For example, 7 backgrounds give pa = 2 and 3 rows,
            // and i / 3 puts items 0–2 in row 0, 3–5 in row 1 and 6 in row 2. For 6 backgrounds, 3
            // rows are still made and the last one stays empty.
            var pa = length / 3;
            parents = new Transform[pa + 1];

            for (int i = 0; i < parents.Length; i++)
            {
                GameObject obj = Instantiate((GameObject)Resources.Load("team_select/image_parent", typeof(GameObject)));
                Transform trans = obj.GetComponent<Transform>();
                trans.transform.SetParent(parent, false);
                parents[i] = trans;
            }

            bgSelectBtn = new BackgroundSelectBtn[length];

            for (int i = 0; i < length; i++)
            {
                Debug.Log($"BG_ID : {bgList[i].id}");
                GameObject obj = Instantiate((GameObject)Resources.Load("team_select/bg_image", typeof(GameObject)));
                bgSelectBtn[i] = obj.GetComponent<BackgroundSelectBtn>();
                bgSelectBtn[i].InitBtn(Select, bgList[i].id);
                // Only the button whose ID matches the saved one gets FramePermeation(false). With
                // nothing saved, -1 matches a button only if some ID is -1.
                if (loadState("bgId") == bgSelectBtn[i].BgID)
                {
                    bgSelectBtn[i].FramePermeation(false);
                }
                obj.transform.SetParent(parents[i / 3], false);
            }
        }

        public void Select(int id)
        {
            PlayeSE(SeType.Decision);
            backGroundID = id;
            
            choiceBg.InitBtn(bgTable[id].Sample_name).Scale_AlphaTrans(OnComplete, true, 0.3f);
            // Both the saved ID and the new ID must exist in bgTable, otherwise the lookup throws
            // before any text is set.
            window.SetText($"ホーム画面の背景を\n「{bgTable[loadState("bgId")].Jpn_name}」から「{bgTable[backGroundID].Jpn_name}」へ\n変更しますがよろしいでしょうか？");
        }



        public void OnClick()
        {
            if (windowDisp == false)
            {
                Debug.Log("ChoiceBgWin");
                // Turns off taps on the preview while the window opens.
                choiceBg.RaycastTarget(false);
                PlayeSE(SeType.WindowOpen);
                windowDisp = true;
                StartCoroutine(window.WindowOpen());
            }
        }

        public void OnComplete(bool isStart)
        {
            // Only the end of a show animation (true) schedules the delayed window; hide
            // animations end here with no effect.
            if (isStart)
            {
                choiceBg.RaycastTarget(true);
                StartCoroutine(selectWindowOpen());
            }
        }

        System.Collections.IEnumerator selectWindowOpen()
        {
            // Waits half a second, then disables taps on the preview. It opens the window only if
            // OnClick has not already done so in that time.
            yield return new WaitForSeconds(0.5f);
            choiceBg.RaycastTarget(false);
            if (windowDisp == false)
            {
                Debug.Log("CoroutineWin");
                PlayeSE(SeType.WindowOpen);
                windowDisp = true;
                StartCoroutine(window.WindowOpen());
            }
        }
    }
}
