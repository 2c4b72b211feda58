/*
 * Shows one tab of scenario banners, main, bonds or event, built from ScenarioListManager's mList,
 * bList and eList. Open(JSONNode) picks the tab from SubstoryDataSender and sets a default order:
 * Old for main, New otherwise. It waits briefly for existing banners, fills the manager via Set,
 * then calls Open(), whose loadResource coroutine sorts, builds banners and re-enables
 * interaction. Tab taps and sort changes follow the same path: Sort reorders the manager's list in
 * place, then ReplaceContents destroys and re-instantiates every banner. Close clears the
 * manager's lists and destroys the banners, so a later Open needs fresh data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace SubStorySelectScene
{
    //--------------------------------------------------------------------------
    //  クラス定義
    //--------------------------------------------------------------------------
    public class ScenarioWindowCtrl : WindowCtrl
    {
        //--------------------------------------------------------------------------
        //  定数
        //--------------------------------------------------------------------------
        //--------------------------------------------------------------------------
        //  構造体/クラス
        //--------------------------------------------------------------------------


        //--------------------------------------------------------------------------
        //  定数
        //--------------------------------------------------------------------------
        //--------------------------------------------------------------------------
        //  変数
        //--------------------------------------------------------------------------
        public enum State
        {
            /// <summary>
            /// Main, Bonds and Event select mList, bList and eList respectively in Sort and
            /// ReplaceContents.
            /// </summary>
            Main,
            Bonds,
            Event
        }

        public enum Order
        {
            /// <summary>
            /// New puts the latest DeliveryTime first, Old the earliest first, and Recommend the
            /// highest Popular first.
            /// </summary>
            New,
            Old,
            Recommend
        }

        /// <summary>
        /// The current tab. Sort and ReplaceContents branch on it, while loadResource branches on
        /// SubstoryDataSender.scenarioType instead.
        /// </summary>
        public State mState;

        /// <summary>
        /// Written by ScenarioSortButton, read by ScenarioSortWindowCtrl for its highlight, and
        /// overwritten by Open(JSONNode) and the tab taps, so the Recommend default is replaced
        /// whenever a tab is chosen.
        /// </summary>
        public Order mOrder = Order.Recommend;


        [SerializeField] Image mWinImage;
        [SerializeField] Image mComingSoonImage;
        [SerializeField] Image mSortWindowButtonImage;
        /// <summary>
        /// Cached in Start. Sort, the Set methods and Close all dereference it, so Start must have
        /// run before any of them.
        /// </summary>
        ScenarioListManager mScenarioListManager;
        [SerializeField] GameObject mContentsParent;
        /// <summary>
        /// Every banner instantiated by a Set method is added here. DestroyContents destroys the
        /// objects but leaves the entries, which then compare equal to null under Unity's equality;
        /// BannerIsLoaded skips such entries.
        /// </summary>
        List<GameObject> mContents = new List<GameObject>();
        /// <summary>
        /// The Set methods call GetComponent for Image, Button and ScenarioButton on each instance,
        /// so the prefab needs all three.
        /// </summary>
        [SerializeField] GameObject prefab;


        /// <summary>
        /// Frame sprites assigned to mWinImage by SetMain, SetBonds and SetEvent respectively.
        /// </summary>
        [SerializeField] Sprite mMainWindow;
        [SerializeField] Sprite mBondWindow;
        [SerializeField] Sprite mEventWindow;

        [SerializeField] Sprite mDefaultSort;
        /// <summary>
        /// Shown on mSortWindowButtonImage to reflect mOrder; chosen by setSortWindowButtonSprite
        /// and by the tab taps.
        /// </summary>
        [SerializeField] Sprite mNewSort;
        [SerializeField] Sprite mOldSort;
        [SerializeField] Sprite mRecommendSort;

        //--------------------------------------------------------------------------
        //  関数
        //--------------------------------------------------------------------------

        //-------------------------
        //  Public関数
        //-------------------------

        public override int id
        {
            get { return 1; }
        }

        public override void Start()
        {
            base.Start();
            // ScenarioListManager.Instance must already be set here, or the log on the next line
            // throws.
            mScenarioListManager = ScenarioListManager.Instance;
            Debug.Log(mScenarioListManager.mList.Count);
        }

        /// <summary>
        /// Shows the character button, then starts loadResource. Banners therefore appear one frame
        /// after this call, because loadResource yields once before building them.
        /// </summary>
        public override void Open()
        {
            base.Open();
            SelectedObjectManager.Instance.MCharacter.GetComponent<CharacterButton>().Hide(false);
            StartCoroutine(loadResource());
        }

        public IEnumerator Open(JSONNode data)
        {
            Debug.Log(data.ToString());
            // Banners stay disabled while data loads; loadResource turns them back on at the end.
            setInteractive(false);

            // 呼ばれた理由から判断、特定のキャラのシナリオでないならメインストーリーが開かれる
            if (!SubstoryDataSender.characterIsSpecified)
            {
                Debug.Log(data["main"].Count);
                if (data["main"].Count == 0)
                {
                    SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Kizuna;
                    mState = State.Bonds;
                }
                else
                {
                    SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Normal;
                    mState = State.Main;
                }
            }
            else
            {
                // Maps the requested scenario type onto a tab; any unlisted type falls back to
                // Main.
                switch (SubstoryDataSender.scenarioType)
                {
                    case SubstoryDataSender.ScenarioType.Normal:
                        mState = State.Main;
                        break;
                    case SubstoryDataSender.ScenarioType.Kizuna:
                        mState = State.Bonds;
                        break;
                    case SubstoryDataSender.ScenarioType.Event:
                        mState = State.Event;
                        break;
                    default:
                        mState = State.Main;
                        break;
                }
            }

            // The sort-button sprite is set together with mOrder so the two stay in sync.
            switch (mState)
            {
                case State.Main:
                    mOrder = Order.Old;
                    mSortWindowButtonImage.sprite = mOldSort;
                    break;
                default:
                    mOrder = Order.New;
                    mSortWindowButtonImage.sprite = mNewSort;
                    break;
            }


            // Polls once per frame until every live banner has a sprite, or until 0.5 s have
            // passed. At about 60 fps that is at most roughly 30 frames. With no banners, it exits
            // immediately.
            var timeoutTime = 0.5f;
            var elapsed = 0.0f;
            while (elapsed < timeoutTime && !BannerIsLoaded())
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            // Waits for Set to finish filling the lists before Open, so loadResource sorts and
            // builds from the new data.
            yield return StartCoroutine(ScenarioListManager.Instance.Set(data));
            Open();
        }

        /// <summary>
        /// バナーが表示できるかどうか
        /// </summary>
        /// <returns></returns>
        bool BannerIsLoaded()
        {
            // Returns true when mContents is empty or holds only destroyed entries.
            foreach (var content in mContents)
            {
                if (content == null)
                    continue;
                if (content.GetComponent<Image>().sprite == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// リスト属リソース読み込み
        /// </summary>
        /// <returns></returns>
        IEnumerator loadResource()
        {
            // Sort runs before the one-frame yield; the banners are built from the already sorted
            // list afterwards.
            Sort();
            yield return null;
            // An unexpected scenario type builds the main tab and logs an error.
            switch (SubstoryDataSender.scenarioType)
            {
                case SubstoryDataSender.ScenarioType.Normal:
                    SetMain();
                    break;
                case SubstoryDataSender.ScenarioType.Kizuna:
                    SetBonds();
                    break;
                case SubstoryDataSender.ScenarioType.Event:
                    SetEvent();
                    break;
                default:
                    SetMain();
                    Debug.LogError("シナリオタイプがおかしい");
                    break;
            }

            // Runs after the banners are created, so the new banners are included. Banners with
            // IsOpen 0 are left disabled by setInteractive.
            setInteractive(true);
            SelectedObjectManager.Instance.MCharacter.GetComponent<Button>().interactable = true;
        }

        public override void Close()
        {
            // After base.Close, it notifies CharacterScrollCtrl, empties the manager's lists and
            // destroys the banners, so reopening needs Open(JSONNode) to reload data.
            base.Close();
            CharacterScrollCtrl.Instance.IsSelectingScenario = false;
            CharacterScrollCtrl.Instance.OnBackFromScenarioSelect();
            mScenarioListManager.Clear();
            DestroyContents();
            WindowsManager.Instance.CtrlDic[0].Hide(true);
            CharacterObjListManager.Instance.SetInteractable(true);
        }

        //メインストーリーウインドウ
        public override void Hide(bool isOn)
        {
            var on = true;
            // The character button's visibility follows isOn: false calls Hide(false), true calls
            // Hide(true). The when guard compares isOn with a local that is always true, so it
            // always matches.
            base.Hide(isOn);

            switch (isOn)
            {
                case false:
                    SelectedObjectManager.Instance.MCharacter.GetComponent<CharacterButton>().Hide(false);
                    break;
                case true when isOn == on:
                    SelectedObjectManager.Instance.MCharacter.GetComponent<CharacterButton>().Hide(true);
                    break;
            }
        }

        public void OnTapBack()
        {
            // Resets the character button to its own CharacterButton.OnTap as the single listener,
            // replacing any listener added while this list was open.
            SelectedObjectManager.Instance.MCharacter.GetComponent<Button>().onClick
                .RemoveAllListeners(); //ボタンのイベント削除
            SelectedObjectManager.Instance.MCharacter.GetComponent<Button>().onClick
                .AddListener(SelectedObjectManager.Instance.MCharacter.GetComponent<CharacterButton>().OnTap);
            // Close runs first, then window 0 is told Hide(false), and window 4 is closed and
            // reopened with 0.
            Close();

            WindowsManager.Instance.CtrlDic[0].Hide(false);
            WindowsManager.Instance.CtrlDic[4].Close();
            WindowsManager.Instance.CtrlDic[4].Open(0);
        }

        public void SetMain()
        {
            Debug.Log("WindowCtrl.SetMain()");
            mWinImage.sprite = mMainWindow;

            // An empty list shows the coming-soon image and creates no banners.
            if (mScenarioListManager.mList.Count <= 0)
            {
                mComingSoonImage.enabled = true;
                return;
            }

            mComingSoonImage.enabled = false;

            for (int i = 0; i < mScenarioListManager.mList.Count; i++)
            {
                GameObject content = Instantiate(prefab);
                mContents.Add(content);
                // SetParent keeps world scale by default, so localScale is reset to one afterwards
                // to undo the parent's scaling.
                content.GetComponent<Transform>().SetParent(mContentsParent.transform);
                content.GetComponent<Image>().sprite = ResourceManager.Banner(mScenarioListManager.mList[i].FileName);
                content.GetComponent<Image>().SetNativeSize();
                content.transform.localScale = Vector3.one;
                // The NEW badge shows only when IsNew is exactly 1.
                if (mScenarioListManager.mList[i].IsNew == 1)
                {
                    content.GetComponent<ScenarioButton>().MIsNewImage.enabled = true;
                }

                content.GetComponent<ScenarioButton>().MScenarioInfo = mScenarioListManager.mList[i];

                //ScenarioInfoにシナリオタイプを登録
                ScenarioInfo info = content.GetComponent<ScenarioButton>().MScenarioInfo;
                ScenarioInfoUtil.ValueCopy(info, mScenarioListManager.mList[i]);
                // scenarioType is 0 here, 1 in SetBonds and 2 in SetEvent.
                info.scenarioType = 0;
            }
        }

        public void SetBonds()
        {
            Debug.Log("WindowCtrl.SetBonds()");
            mWinImage.sprite = mBondWindow;

            if (mScenarioListManager.bList.Count <= 0)
            {
                mComingSoonImage.enabled = true;
                return;
            }

            mComingSoonImage.enabled = false;

            for (int i = 0; i < mScenarioListManager.bList.Count; i++)
            {
                GameObject content = Instantiate(prefab);
                mContents.Add(content);
                content.GetComponent<Transform>().SetParent(mContentsParent.transform);
                content.GetComponent<Image>().sprite = ResourceManager.Banner(mScenarioListManager.bList[i].FileName);
                content.GetComponent<Image>().SetNativeSize();
                content.transform.localScale = Vector3.one;
                // Unlike main and event banners, a bond banner with IsOpen 0 is disabled and never
                // shows the NEW badge. An opened one is enabled and shows the badge when IsNew is
                // 1.
                if (mScenarioListManager.bList[i].IsOpen == 0)
                {
                    content.GetComponent<Button>().interactable = false;
                }
                else
                {
                    content.GetComponent<Button>().interactable = true;
                    if (mScenarioListManager.bList[i].IsNew == 1)
                    {
                        content.GetComponent<ScenarioButton>().MIsNewImage.enabled = true;
                    }
                }

                content.GetComponent<ScenarioButton>().MScenarioInfo = mScenarioListManager.bList[i];

                //ScenarioInfoにシナリオタイプを登録
                ScenarioInfo info = content.GetComponent<ScenarioButton>().MScenarioInfo;
                ScenarioInfoUtil.ValueCopy(info, mScenarioListManager.bList[i]);
                info.scenarioType = 1;
            }
        }

        public void SetEvent()
        {
            // Same as SetMain, but uses eList, the event frame and scenarioType 2.
            Debug.Log("WindowCtrl.SetEvent()");
            mWinImage.sprite = mEventWindow;

            if (mScenarioListManager.eList.Count <= 0)
            {
                mComingSoonImage.enabled = true;
                return;
            }

            mComingSoonImage.enabled = false;

            for (int i = 0; i < mScenarioListManager.eList.Count; i++)
            {
                GameObject content = Instantiate(prefab);
                mContents.Add(content);
                content.GetComponent<Transform>().SetParent(mContentsParent.transform);
                content.GetComponent<Image>().sprite = ResourceManager.Banner(mScenarioListManager.eList[i].FileName);
                content.GetComponent<Image>().SetNativeSize();
                content.transform.localScale = Vector3.one;
                if (mScenarioListManager.eList[i].IsNew == 1)
                {
                    content.GetComponent<ScenarioButton>().MIsNewImage.enabled = true;
                }

                content.GetComponent<ScenarioButton>().MScenarioInfo = mScenarioListManager.eList[i];

                //ScenarioInfoにシナリオタイプを登録
                ScenarioInfo info = content.GetComponent<ScenarioButton>().MScenarioInfo;
                ScenarioInfoUtil.ValueCopy(info, mScenarioListManager.eList[i]);
                info.scenarioType = 2;
            }
        }

        public void DestroyContents()
        {
            foreach (var content in mContents)
            {
                // Destroy takes effect at the end of the frame, and the entry stays in mContents.
                Destroy(content);
            }
        }

        public void ReplaceContents()
        {
            // This does not sort; the callers run Sort first. It also does not call
            // setInteractive, so rebuilt banners keep the interactable state set in the Set
            // methods.
            DestroyContents();
            switch (mState)
            {
                case State.Main:
                    SetMain();
                    break;
                case State.Bonds:
                    SetBonds();
                    break;
                case State.Event:
                    SetEvent();
                    break;
                default:
                    break;
            }
        }

        //メインボタンタップ
        public void OnTapMain()
        {
            Debug.Log("WindowCtrl.OnTapMain()");
            // Each tab resets the order: main to Old, bonds and events to New, matching the
            // defaults in Open(JSONNode).
            mState = State.Main;
            mOrder = Order.Old;
            mSortWindowButtonImage.sprite = mOldSort;
            Sort();
            ReplaceContents();
        }

        //絆ボタンタップ
        public void OnTapBonds()
        {
            Debug.Log("WindowCtrl.OnTapBonds()");
            mState = State.Bonds;
            mOrder = Order.New;
            mSortWindowButtonImage.sprite = mNewSort;
            Sort();
            ReplaceContents();
        }

        public void OnTapEvent()
        {
            Debug.Log("WindowCtrl.OnTapEvent()");
            mState = State.Event;
            mOrder = Order.New;
            mSortWindowButtonImage.sprite = mNewSort;
            Sort();
            ReplaceContents();
        }

        /// <summary>
        /// Sorts the current tab's list in place in the manager. Only bonds pass isBonds, which
        /// keeps opened stories ahead of unopened ones. An unlisted state or order leaves the list
        /// unchanged.
        /// </summary>
        public void Sort()
        {
            switch (mState)
            {
                case State.Main:
                    switch (mOrder)
                    {
                        case Order.New:
                            sortByReverseTime(mScenarioListManager.mList);
                            break;
                        case Order.Old:
                            sortByTime(mScenarioListManager.mList);
                            break;
                        case Order.Recommend:
                            sortByReccomend(mScenarioListManager.mList);
                            break;
                    }

                    break;

                case State.Bonds:
                    switch (mOrder)
                    {
                        case Order.New:
                            sortByReverseTime(mScenarioListManager.bList, true);
                            break;
                        case Order.Old:
                            sortByTime(mScenarioListManager.bList, true);
                            break;
                        case Order.Recommend:
                            sortByReccomend(mScenarioListManager.bList, true);
                            break;
                    }

                    break;

                case State.Event:
                    switch (mOrder)
                    {
                        case Order.New:
                            sortByReverseTime(mScenarioListManager.eList);
                            break;
                        case Order.Old:
                            sortByTime(mScenarioListManager.eList);
                            break;
                        case Order.Recommend:
                            sortByReccomend(mScenarioListManager.eList);
                            break;
                    }

                    break;
                default:
                    break;
            }
        }

        private void sortByTime(List<ScenarioInfo> scenarioList, bool isBonds = false)
        {
            // Splits a copy of the list into opened entries (IsOpen == 1) and the rest. For
            // example, with 5 entries of which 3 are open, the copy sorted by IsOpen descending
            // gives openingRange as indices 0–2 and scheduledRange as 3–4. Each range is sorted by
            // ascending DeliveryTime, and the list is rewritten as opened then unopened. The split
            // assumes IsOpen holds only 0 or 1.
            if (isBonds)
            {
                var implementedRange = new List<ScenarioInfo>(scenarioList);
                var openingContentsCount =
                    implementedRange.Where(content => content.IsOpen == 1)
                        .Count(); //解放済みの絆ストーリーがいくつあるか
                implementedRange.Sort((a, b) => b.IsOpen.CompareTo(a.IsOpen)); //IsOpen降順にソート
                var openingRange = implementedRange.GetRange(0, openingContentsCount);
                var scheduledRange = implementedRange.GetRange(openingContentsCount,
                    implementedRange.Count - openingContentsCount);
                // List.Sort is not stable, so ties on DeliveryTime are broken by ascending Id. For
                // example, entries with equal times and Ids 5 and 2 end up as 2 then 5.
                openingRange.Sort(
                    (a, b) => a.DeliveryTime == b.DeliveryTime
                        ? a.Id - b.Id
                        : a.DeliveryTime.CompareTo(b.DeliveryTime)
                );
                scheduledRange.Sort(
                    (a, b) => a.DeliveryTime == b.DeliveryTime
                        ? a.Id - b.Id
                        : a.DeliveryTime.CompareTo(b.DeliveryTime)
                );
                scenarioList.Clear();
                scenarioList.AddRange(openingRange);
                scenarioList.AddRange(scheduledRange);
                return;
            }

            // Non-bond lists get the same ascending time and Id order, without the opened/unopened
            // split.
            scenarioList.Sort((a, b) =>
                    a.DeliveryTime == b.DeliveryTime ? a.Id - b.Id : a.DeliveryTime.CompareTo(b.DeliveryTime)
            );
        }

        private void sortByReverseTime(List<ScenarioInfo> scenarioList, bool isBonds = false)
        {
            // Mirrors sortByTime with both keys reversed: latest DeliveryTime first, and ties by
            // descending Id. For example, equal times with Ids 2 and 5 give 5 then 2.
            if (isBonds)
            {
                var implementedRange = new List<ScenarioInfo>(scenarioList);
                var openingContentsCount =
                    implementedRange.Where(content => content.IsOpen == 1)
                        .Count(); //解放済みの絆ストーリーがいくつあるか
                implementedRange.Sort((a, b) => b.IsOpen.CompareTo(a.IsOpen)); //IsOpen降順にソート
                var openingRange = implementedRange.GetRange(0, openingContentsCount);
                var scheduledRange = implementedRange.GetRange(openingContentsCount,
                    implementedRange.Count - openingContentsCount);
                openingRange.Sort(
                    (a, b) => a.DeliveryTime == b.DeliveryTime
                        ? b.Id - a.Id
                        : b.DeliveryTime.CompareTo(a.DeliveryTime)
                );
                scheduledRange.Sort(
                    (a, b) => a.DeliveryTime == b.DeliveryTime
                        ? b.Id - a.Id
                        : b.DeliveryTime.CompareTo(a.DeliveryTime)
                );
                scenarioList.Clear();
                scenarioList.AddRange(openingRange);
                scenarioList.AddRange(scheduledRange);

                return;
            }

            scenarioList.Sort((a, b) =>
                    a.DeliveryTime == b.DeliveryTime ? b.Id - a.Id : b.DeliveryTime.CompareTo(a.DeliveryTime)
            );
        }


        private void sortByReccomend(List<ScenarioInfo> scenarioList, bool isBonds = false)
        {
            // Bonds keep the opened-first split, and each range is ordered by descending Popular,
            // with ties by ascending Id. For example, Popular 3 and 7 give 7 then 3.
            if (isBonds)
            {
                var implementedRange = new List<ScenarioInfo>(scenarioList);
                var openingContentsCount =
                    implementedRange.Where(content => content.IsOpen == 1)
                        .Count(); //解放済みの絆ストーリーがいくつあるか
                implementedRange.Sort((a, b) => b.IsOpen.CompareTo(a.IsOpen)); //IsOpen降順にソート
                var openingRange = implementedRange.GetRange(0, openingContentsCount);
                var scheduledRange = implementedRange.GetRange(openingContentsCount,
                    implementedRange.Count - openingContentsCount);
                openingRange.Sort(
                    (a, b) => a.Popular.CompareTo(b.Popular) != 0 ? b.Popular - a.Popular : a.Id - b.Id
                );
                scheduledRange.Sort(
                    (a, b) => a.Popular.CompareTo(b.Popular) != 0 ? b.Popular - a.Popular : a.Id - b.Id
                );
                scenarioList.Clear();
                scenarioList.AddRange(openingRange);
                scenarioList.AddRange(scheduledRange);
                return;
            }

            // The non-bond branch orders by descending Popular, with ties by ascending Id.
            scenarioList.Sort((a, b) =>
                    a.Popular.CompareTo(b.Popular) != 0 ? b.Popular - a.Popular : a.Id - b.Id
            );
        }

        /// <summary>
        /// Changes only the sprite; callers set mOrder themselves.
        /// </summary>
        public void setSortWindowButtonSprite(Order order)
        {
            switch (order)
            {
                case Order.New:
                    mSortWindowButtonImage.sprite = mNewSort;
                    break;
                case Order.Old:
                    mSortWindowButtonImage.sprite = mOldSort;
                    break;
                case Order.Recommend:
                    mSortWindowButtonImage.sprite = mRecommendSort;
                    break;
            }
        }

        public void setInteractive(bool b)
        {
            int contentCount = 0;
            RectTransform rect = GetComponent<RectTransform>();
            // Looks up the ScenarioPanel child by name; if the child is absent, gameObject throws.
            // GetComponentsInChildren without arguments skips inactive objects.
            GameObject contentsPanel = rect.FindChild("ScenarioPanel").gameObject;
            Button[] contents = contentsPanel.GetComponentsInChildren<Button>();

            foreach (Button content in contents)
            {
                var contentButton = content.gameObject.GetComponent<ScenarioButton>();

                // Banners whose ScenarioInfo has IsOpen 0 are skipped and stay disabled. Any
                // Button without a ScenarioButton component is toggled as well.
                if (contentButton != null && contentButton.MScenarioInfo.IsOpen == 0)
                {
                    continue;
                }

                content.interactable = b;
                contentCount++;
            }
        }
    }
}
