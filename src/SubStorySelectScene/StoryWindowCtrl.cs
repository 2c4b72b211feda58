/*
 * Builds and manages the list of story buttons for the selected scenario. Open or ResetWindow
 * loads the JSON data into storyInfosData_ and starts loading stills. setContents then creates one
 * button per story, using a vacant placeholder for hidden or inactive ones, and picks a sprite
 * bundle name from the story's type and state. readBtn loads that sprite from the local cache
 * path. storyButtons maps each story No to its button for ordering and ending lookups, while
 * mContents holds the objects to destroy. Later calls such as openButton and changeButtonState
 * find buttons by Id among mContentsParent's children and reload their sprites.
 */
namespace SubStorySelectScene
{
    using torretroLib;
    using LitJson;
    using multi;
    using SimpleJSON;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class StoryWindowCtrl : WindowCtrl
    {
        // Fields
        [SerializeField]
        private Image mBulkBuyButtonImage;
        [SerializeField]
        private GameObject mContentsParent;
        /// <summary>
        /// Filled by readBtn and by the placeholder branch of setContents; destroyContents destroys
        /// what it holds on Close and ResetWindow.
        /// </summary>
        private List<GameObject> mContents = new List<GameObject>();
        [SerializeField]
        private GameObject mPrefab;
        [SerializeField]
        private Text mScenarioTitleText;
        [SerializeField]
        private Image mStillGalleryButtonIsNewImage;
        [SerializeField]
        private GameObject mVacant;
        [SerializeField]
        private StoryInfosData storyInfosData_;
        /// <summary>
        /// Keyed by story No, not by position. arrangeContents and the ending finders index it as
        /// 1, 2, 3 and so on, so those Nos are expected to exist. A repeated No makes Add throw.
        /// </summary>
        private Dictionary<int, GameObject> storyButtons = new Dictionary<int, GameObject>();

        // Methods
        public void changeButtonState(int buttonNumber)
        {
            // Marks the story with the given Id as read, hides its new badge and cost, and reloads
            // its plain sprite without the b suffix. For a type 1 or 4 story the name is story
            // plus the one-based child position, e.g. story03 for child index 2. Types 2 and 3 use
            // normalend and happyend.
            StringBuilder builder = new StringBuilder();
            StringBuilder builder2 = new StringBuilder();
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                // Matching is by Id; the loop position i only feeds the sprite name.
                if (buttonNumber == componentsInChildren[i].mStoryInfo.Id)
                {
                    componentsInChildren[i].mStoryInfo.IsRead = 1;
                    Image component = componentsInChildren[i].transform.FindChild("storyIsNewImage").GetComponent<Image>();
                    component.enabled = false;
                    Text text = componentsInChildren[i].transform.Find("costText").GetComponent<Text>();
                    text.enabled = false;
                    if ((componentsInChildren[i].mStoryInfo.Type == 1) || (componentsInChildren[i].mStoryInfo.Type == 4))
                    {
                        builder.Append("story");
                        builder.Append((i + 1).ToString("00"));
                    }
                    else if (componentsInChildren[i].mStoryInfo.Type == 2)
                    {
                        builder.Append("normalend");
                    }
                    else if (componentsInChildren[i].mStoryInfo.Type == 3)
                    {
                        builder.Append("happyend");
                    }
                    base.StartCoroutine(this.readBtn(builder.ToString(), componentsInChildren[i].gameObject, componentsInChildren[i].mStoryInfo));
                }
            }
        }

        public void openButton(List<int> sButtonIds)
        {
            // For each Id in sButtonIds, the matching button is enabled, shows its badge and cost,
            // and loads the b sprite variant, e.g. story01b for a type 1 story at child index 0.
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < sButtonIds.Count; i++)
            {
                for (int j = 0; j < componentsInChildren.Length; j++)
                {
                    if (sButtonIds[i] == componentsInChildren[j].mStoryInfo.Id)
                    {
                        componentsInChildren[j].GetComponent<Button>().interactable = true;
                        if (componentsInChildren[j].mStoryInfo.Type == 2)
                        {
                            builder.Append("normalend");
                        }
                        else if (componentsInChildren[j].mStoryInfo.Type == 3)
                        {
                            builder.Append("happyend");
                        }
                        else if ((componentsInChildren[j].mStoryInfo.Type == 1) || (componentsInChildren[j].mStoryInfo.Type == 4))
                        {
                            builder.Append("story");
                            builder.Append((j + 1).ToString("00"));
                        }
                        componentsInChildren[j].transform.FindChild("storyIsNewImage").GetComponent<Image>().enabled = true;
                        componentsInChildren[j].transform.Find("costText").GetComponent<Text>().enabled = true;
                        builder.Append("b");
                        base.StartCoroutine(this.readBtn(builder.ToString(), componentsInChildren[j].gameObject, componentsInChildren[j].mStoryInfo));
                        // Clearing after each match keeps one button's name from running into the
                        // next.
                        builder.Length = 0;
                    }
                }
            }
            // Recomputed from storyInfosData_, which this method does not change.
            this.setBulkBuyButtonImage();
        }

        public int checkEviCost()
        {
            // Sums Cost over unread stories, skipping a Cost of -1; e.g. unread costs 3, -1 and 5
            // give 8. Read state comes from the buttons' own StoryInfo, which changeButtonState
            // updates.
            int num = 0;
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                if ((componentsInChildren[i].mStoryInfo.IsRead == 0) && (componentsInChildren[i].mStoryInfo.Cost != -1))
                {
                    num += componentsInChildren[i].mStoryInfo.Cost;
                }
            }
            return num;
        }

        public List<int> checkButtonId()
        {
            // Collects Ids of unread stories in child order, skipping Id -1, the same test
            // setBulkBuyButtonImage applies to storyInfosData_.
            List<int> list = new List<int>();
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                if ((componentsInChildren[i].mStoryInfo.IsRead == 0) && (componentsInChildren[i].mStoryInfo.Id != -1))
                {
                    list.Add(componentsInChildren[i].mStoryInfo.Id);
                }
            }
            return list;
        }

        public StoryInfo checkStoryInfo()
        {
            // Returns the first child button's StoryInfo; with no children the index throws.
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            StoryInfo info = new StoryInfo();
            return componentsInChildren[0].mStoryInfo;
        }

        public StoryInfo nextStoryInfo(StoryInfo mStoryInfo)
        {
            StoryButton[] componentsInChildren = this.mContentsParent.GetComponentsInChildren<StoryButton>();
            // Finds the button whose Id is one past the given story's Id. Returns null when there
            // is none, e.g. for the last story.
            int nextId = mStoryInfo.Id + 1;
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                if (componentsInChildren[i].mStoryInfo.Id == nextId)
                {
                    return componentsInChildren[i].mStoryInfo;
                }
            }
            return null;
        }

        public override void Close()
        {
            // After the base close, the buttons are destroyed and the story list emptied, and the
            // scenario window at key 1 gets its buttons back.
            base.Close();
            this.destroyContents();
            this.storyInfosData_.Infos.Clear();
            ((ScenarioWindowCtrl)WindowsManager.Instance.CtrlDic[1]).setInteractive(true);
        }

        public void OnTapBack()
        {
            // Close re-enables window 1 first; then window 1 is hidden and window 4 opened with
            // argument 1.
            this.Close();
            WindowsManager.Instance.CtrlDic[1].Hide(false);
            WindowsManager.Instance.CtrlDic[4].Open(1);
        }

        public void closeBulkBuy()
        {
            this.mBulkBuyButtonImage.enabled = false;
        }

        private bool EndingExists()
        {
            // Stops at the first story of type 2 or 3. setContents checks this before looking up
            // ending buttons.
            using (List<StoryInfo>.Enumerator enumerator = this.storyInfosData_.Infos.GetEnumerator())
            {
                StoryInfo current;
                while (enumerator.MoveNext())
                {
                    current = enumerator.Current;
                    if ((current.Type == 2) || (current.Type == 3))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private GameObject FindHappyEndButton()
        {
            // Scans keys 1..Count in order and returns the first type 3 button; a missing key
            // throws KeyNotFoundException. During setContents only buttons added so far are in the
            // map, but the current type 3 button is already among them. With no match it logs and
            // returns null.
            for (int i = 0; i < this.storyButtons.Count; i++)
            {
                if (this.storyButtons[i + 1].GetComponent<StoryButton>().mStoryInfo.Type == 3)
                {
                    return this.storyButtons[i + 1];
                }
            }
            Debug.LogError("HappyEndButton not found");
            return null;
        }

        private GameObject FindLastNormalButton()
        {
            // With a single entry, key 1 is returned directly; an empty map throws here.
            if (this.storyButtons.Count <= 1)
            {
                return this.storyButtons[1];
            }
            // Returns the first type 1 story directly followed by an ending. E.g. Nos 1 to 4 with
            // types 1, 1, 1, 3 give No 3. A type 4 story before the ending does not count.
            for (int i = 0; i < (this.storyButtons.Count - 1); i++)
            {
                StoryInfo mStoryInfo = this.storyButtons[i + 1].GetComponent<StoryButton>().mStoryInfo;
                StoryInfo info3 = this.storyButtons[i + 2].GetComponent<StoryButton>().mStoryInfo;
                if ((mStoryInfo.Type == 1) && ((info3.Type == 2) || (info3.Type == 3)))
                {
                    return this.storyButtons[i + 1];
                }
            }
            Debug.LogError("LastNormalButton not found");
            return null;
        }

        public void setBulkBuyButtonImage()
        {
            // Stays true once a single unread story with an Id other than -1 is found.
            bool enabled = false;
            for (int i = 0; i < this.storyInfosData_.Infos.Count; i++)
            {
                if ((this.storyInfosData_.Infos[i].IsRead == 0) && (this.storyInfosData_.Infos[i].Id != -1))
                {
                    enabled = true;
                    break;
                }
            }
            this.mBulkBuyButtonImage.enabled = enabled;
        }

        private void setStillGalleryButtonIsNew()
        {
            // The still gallery badge shows when any story is both read and has a still.
            bool flag = false;
            for (int i = 0; i < this.storyInfosData_.Infos.Count; i++)
            {
                if ((this.storyInfosData_.Infos[i].IsRead == 1) && (this.storyInfosData_.Infos[i].IsStill == 1))
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                this.mStillGalleryButtonIsNewImage.enabled = false;
            }
            else
            {
                this.mStillGalleryButtonIsNewImage.enabled = true;
            }
        }

        private void setTitle()
        {
            this.mScenarioTitleText.text = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.TitleJpn;
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Open()
        {
            base.Open();
        }

        public IEnumerator Open(JSONNode data)
        {
            // Both still caches are emptied before Set, and the name list is read only after Set.
            // What Set leaves in stillName is what gets loaded.
            ResourceManager.stillName.Clear();
            ResourceManager.Stilles.Clear();
            this.storyInfosData_.Set(data);
            int count = ResourceManager.stillName.Count;
            for (int i = 0; i < count; i++)
            {
                // Still loads run alongside and are not awaited; only button creation below is.
                base.StartCoroutine(this.setStillFile(ResourceManager.stillName[i]));
            }
            // Sorting and the badge setters need storyButtons and storyInfosData_ filled, so they
            // wait for setContents.
            yield return base.StartCoroutine(this.setContents());
            this.arrangeContents();
            this.setTitle();
            this.setStillGalleryButtonIsNew();
            this.setBulkBuyButtonImage();
            // Current event points are the total minus the spent amount, e.g. 120 and 30 give 90.
            SceneDataManager.Instance.PlayerData.CurEventPoint = data["event_story_point"]["event_point"].AsInt - data["event_story_point"]["cost_event_point"].AsInt;
            // The parameterless overload runs the base open after everything is built.
            this.Open();
        }

        public IEnumerator ResetWindow(JSONNode data)
        {
            // Rebuilds like Open, but destroys the old buttons first and does not reopen the
            // window. It also copies the intimacy from the data onto the selected scenario.
            this.destroyContents();
            ResourceManager.stillName.Clear();
            ResourceManager.Stilles.Clear();
            this.storyInfosData_.Set(data);
            int count = ResourceManager.stillName.Count;
            for (int i = 0; i < count; i++)
            {
                base.StartCoroutine(this.setStillFile(ResourceManager.stillName[i]));
            }
            yield return base.StartCoroutine(this.setContents());
            this.arrangeContents();
            this.setTitle();
            this.setStillGalleryButtonIsNew();
            this.setBulkBuyButtonImage();
            SceneDataManager.Instance.PlayerData.CurEventPoint = data["event_story_point"]["event_point"].AsInt - data["event_story_point"]["cost_event_point"].AsInt;
            SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy = data["story"]["intimacy"].AsInt;
            Debug.Log("wwww = " + SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy);
        }

        private IEnumerator setContents()
        {
            // With no stories, storyButtons and the window are left as they were.
            if (this.storyInfosData_.Infos.Count <= 0)
            {
                yield break;
            }
            this.storyButtons.Clear();
            // An offscreen placeholder loads the story01 sprite; its Image is where real
            // placeholders take their sprite from. It is not parented or tracked.
            GameObject content = (GameObject)Instantiate(this.mVacant);
            content.transform.position = new Vector3(100000f, 100000f, 0f);
            base.StartCoroutine(this.readBtn("story01", content));
            Image vacantImage = content.GetComponent<Image>();
            Debug.Log("Ending exists:" + this.EndingExists());
            // i is one-based so it can double as the sprite number; Infos[i - 1] is the matching
            // story.
            for (int i = 1; i <= this.storyInfosData_.Infos.Count; i++)
            {
                // Only a story that is active and has ShowFlag 1 gets a real button; any other
                // gets a placeholder.
                bool flag = ((this.storyInfosData_.Infos[i - 1].IsActive && (this.storyInfosData_.Infos[i - 1].ShowFlag == 1)) ? 1 : 0) != 0;
                content = !flag ? ((GameObject)Instantiate(this.mVacant)) : ((GameObject)Instantiate(this.mPrefab));
                StoryInfo mStoryInfo = content.GetComponent<StoryButton>().mStoryInfo;
                StoryInfoUtil.ValueCopy(mStoryInfo, this.storyInfosData_.Infos[i - 1]);
                this.storyButtons.Add(mStoryInfo.No, content);
                // Placeholders never go through readBtn, so they are parented, activated and
                // tracked here.
                if (!flag)
                {
                    content.GetComponent<Image>().sprite = vacantImage.sprite;
                    content.transform.SetParent(this.mContentsParent.transform);
                    content.transform.localScale = Vector3.one;
                    content.SetActive(true);
                    this.mContents.Add(content);
                    continue;
                }
                StringBuilder source = new StringBuilder();
                // For types 1 and 4 the name uses the two-digit position, e.g. story05 when i is
                // 5. Types 2 and 3 use fixed names, and any other type leaves the name empty.
                switch (mStoryInfo.Type)
                {
                    case 1:
                    case 4:
                        source.Append("story");
                        source.Append(i.ToString("00"));
                        break;

                    case 2:
                        source.Append("normalend");
                        break;

                    case 3:
                        source.Append("happyend");
                        break;
                }
                // A happy end goes to OpenHappyEnd, which shows badge and cost and loads
                // happyendb, when three things hold. The last normal story is read, the happy end
                // is unread, and intimacy meets its requirement. The rest of this iteration is
                // then skipped.
                if ((mStoryInfo.Type == 3) && this.EndingExists())
                {
                    StoryInfo lastNormalButtonInfo = this.FindLastNormalButton().GetComponent<StoryButton>().mStoryInfo;
                    StoryInfo info = this.FindHappyEndButton().GetComponent<StoryButton>().mStoryInfo;
                    int num2 = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy;
                    Debug.Log("現在の親密度 " + num2 + "/" + info.Intimacy);
                    if (((lastNormalButtonInfo.IsRead == 1) && (info.IsRead == 0)) && (num2 >= info.Intimacy))
                    {
                        Debug.Log("lastNormalButtoninfo.no = " + lastNormalButtonInfo.No);
                        this.OpenHappyEnd();
                        continue;
                    }
                }
                // While intimacy is below the happy end's requirement, its badge and cost stay
                // hidden and the plain sprite is used.
                if ((mStoryInfo.Type == 3) && (SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy < this.FindHappyEndButton().GetComponent<StoryButton>().mStoryInfo.Intimacy))
                {
                    content.transform.FindChild("storyIsNewImage").GetComponent<Image>().enabled = false;
                    content.transform.Find("costText").GetComponent<Text>().enabled = false;
                }
                else if ((mStoryInfo.IsNew == 1) && (mStoryInfo.IsRead == 0))
                {
                    // A new unread story shows badge and cost and uses the b variant, e.g.
                    // story03b.
                    content.transform.FindChild("storyIsNewImage").GetComponent<Image>().enabled = true;
                    source.Append("b");
                    content.transform.Find("costText").GetComponent<Text>().enabled = true;
                }
                base.StartCoroutine(this.readBtn(source.ToString(), content, mStoryInfo));
                // A story that is neither new nor read stays locked.
                if ((mStoryInfo.IsNew == 0) && (mStoryInfo.IsRead == 0))
                {
                    content.GetComponent<Button>().interactable = false;
                }
                // The happy end is also locked while intimacy is short. This runs after readBtn
                // has already parented and tracked the button.
                if ((mStoryInfo.Type == 3) && (SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy < this.FindHappyEndButton().GetComponent<StoryButton>().mStoryInfo.Intimacy))
                {
                    content.transform.FindChild("storyIsNewImage").GetComponent<Image>().enabled = false;
                    content.GetComponent<Button>().interactable = false;
                }
            }
            // Waits at most 0.1 seconds of frame time for active buttons to get sprites, then
            // returns even if some are still loading.
            float timeoutTime = 0.1f;
            float elapsed = 0f;
            while (elapsed < timeoutTime)
            {
                if (this.isLoadedAllContents())
                {
                    break;
                }
                Debug.Log("Loading...");
                elapsed += Time.deltaTime;
                yield return null;
            }

        }

        private void OpenHappyEnd()
        {
            GameObject content = this.FindHappyEndButton();
            content.transform.FindChild("storyIsNewImage").GetComponent<Image>().enabled = true;
            content.transform.Find("costText").GetComponent<Text>().enabled = true;
            base.StartCoroutine(this.readBtn("happyendb", content, content.GetComponent<StoryButton>().mStoryInfo));
        }

        private IEnumerator setStillFile(string file)
        {
            // Loads the bundle named file from the cache path and stores its file.jpg sprite under
            // key file. A key already present keeps its first sprite.
            using (WWW gameBundleWww = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
            {
                yield return gameBundleWww;
                AssetBundle assetBundle = gameBundleWww.assetBundle;
                if (assetBundle != null)
                {
                    if (!ResourceManager.Stilles.ContainsKey(file))
                    {
                        Debug.Log("Still 追加");
                        ResourceManager.Stilles.Add(file, assetBundle.LoadAsset<Sprite>(string.Format("{0}.jpg", file)));
                        Debug.Log("Still key 一覧");
                        foreach (string str in ResourceManager.Stilles.Keys)
                        {
                            Debug.Log(str);
                        }
                    }
                    // Unload(false) frees the bundle but keeps the sprite already loaded from it.
                    assetBundle.Unload(false);
                }
                else
                {
                    // A failed load is only logged, and Stilles gets no entry for that file.
                    Debug.LogError("StoryWindowCtrl: ");
                    print("Fail to Load: " + file);
                }
            }
        }

        private bool isLoadedAllContents()
        {
            // Only buttons whose StoryInfo is active are checked, placeholders included; a null
            // sprite means still loading.
            foreach (GameObject obj2 in this.storyButtons.Values)
            {
                if (obj2.GetComponent<StoryButton>().mStoryInfo.IsActive)
                {
                    if (obj2.GetComponent<Image>().sprite == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        [ContextMenu("Sort Contents")]
        private void arrangeContents()
        {
            // Moving each button to last sibling in ascending No order leaves the children sorted
            // by No, e.g. added as 3, 1, 2, they end up 1, 2, 3. Missing Nos are logged and
            // skipped.
            for (int i = 0; i < this.storyInfosData_.MaxStoryNo(); i++)
            {
                if (!this.storyButtons.ContainsKey(i + 1))
                {
                    Debug.Log("such a storyButton not found!!");
                }
                else
                {
                    this.storyButtons[i + 1].transform.SetAsLastSibling();
                }
            }
        }

        private IEnumerator readBtn(string btnName, GameObject content, StoryInfo info)
        {
            // Everything before the yield runs as soon as StartCoroutine is called. Cost text,
            // parenting, activation and tracking happen at once; only the sprite arrives later.
            content.transform.Find("costText").GetComponent<Text>().text = info.Cost.ToString();
            content.transform.SetParent(this.mContentsParent.transform);
            content.transform.localScale = Vector3.one;
            content.SetActive(true);
            this.mContents.Add(content);
            using (WWW gameBundleWww = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + btnName))
            {
                yield return gameBundleWww;
                AssetBundle assetBundle = gameBundleWww.assetBundle;
                if (assetBundle != null)
                {
                    // The bundle named btnName is expected to hold a sprite named btnName.png.
                    content.GetComponent<Image>().sprite = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", btnName));
                    assetBundle.Unload(false);
                }
                else
                {
                    Debug.LogError("StoryWindowCtrl: ");
                    print("Fail to Load: " + btnName);
                }
            }
        }

        /// <summary>
        /// Sets only the sprite. Unlike the three-argument overload, it does not parent, activate
        /// or track content.
        /// </summary>
        private IEnumerator readBtn(string btnName, GameObject content)
        {
            using (WWW gameBundleWww = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + btnName))
            {
                yield return gameBundleWww;
                AssetBundle assetBundle = gameBundleWww.assetBundle;
                if (assetBundle != null)
                {
                    content.GetComponent<Image>().sprite = assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", btnName));
                    assetBundle.Unload(false);
                }
                else
                {
                    Debug.LogError("StoryWindowCtrl: ");
                    print("Fail to Load: " + btnName);
                }
            }
        }

        private void destroyContents()
        {
            foreach (GameObject obj2 in this.mContents)
            {
                Destroy(obj2);
            }
        }

        public void setInteractive(bool b)
        {
            // Sets interactable on every button under StoryPanel, except story buttons that are
            // neither new nor read, so enabling never unlocks a locked story. num counts the
            // changed buttons for the log.
            int num = 0;
            List<Button> result = new List<Button>();
            this.transform.FindChild("StoryPanel").GetComponentsInChildren<Button>(result);
            using (List<Button>.Enumerator enumerator = result.GetEnumerator())
            {
                Button current;
                while (enumerator.MoveNext())
                {
                    current = enumerator.Current;
                    StoryButton component = current.gameObject.GetComponent<StoryButton>();
                    if ((component != null) && ((component.mStoryInfo.IsNew == 0) && (component.mStoryInfo.IsRead == 0)))
                    {
                        continue;
                    }
                    current.interactable = b;
                    num++;
                }
            }
            Debug.Log("story button foreach num = " + num);
        }

        public override int id
        {
            // Returns 2, the key the summary classes use to fetch this window from CtrlDic.
            get
            {
                return 2;
            }
        }
    }
}
