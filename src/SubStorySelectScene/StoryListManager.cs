/*
 * Builds a list of stories from a JSON response and loads their still images as sprites from asset
 * bundles in the local cache. The first instance enabled registers itself as the static Instance.
 * Set fills the list without vacant slots and starts one coroutine per still file. The coroutines
 * finish after Set returns, so the sprites show up in ResourceManager.Stilles later, one at a
 * time. Delete unloads the same files through AssetBundleFile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using multi;
using SimpleJSON;
using LoadAsset;
using System.Collections;

namespace SubStorySelectScene
{
    public class StoryListManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to be enabled; later instances do not replace it.
        /// </summary>
        public static StoryListManager Instance;

        private List<StoryInfo> storyList = new List<StoryInfo>();

        public List<StoryInfo> StList
        {
            get { return storyList; }
        }

        public int playerEvi;
        public int playerEventPoint;

        public ScenarioInfo scenarioInfo;

        void OnEnable()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// scenarioInfo must be assigned before calling, because its Summary is read for logging.
        /// </summary>
        public void Set(JSONNode data)
        {
            Debug.Log("data[\"story\"].Count = " + data["story"].Count);
            Debug.Log("Summary = " + scenarioInfo.Summary);

            storyList.Clear();

            for (int i = 0; i < data["story"].Count; ++i)
            {
                Debug.Log(data["story"][i]);
                StoryInfo info = new StoryInfo();
                info.Id = data["story"][i]["id"].AsInt;
                info.No = data["story"][i]["no"].AsInt;
                info.Type = data["story"][i]["type"].AsInt;
                info.Cost = data["story"][i]["cost"].AsInt;
                info.IsRead = data["story"][i]["isRead"].AsInt;
                info.IsNew = data["story"][i]["isNew"].AsInt;
                info.IsStill = data["story"][i]["isStill"].AsInt;
                info.Intimacy = data["story"][i]["intimacy"].AsInt;
                info.CostFileName = data["story"][i]["cost_file_name"];
                info.CostFileNameJpn = data["story"][i]["cost_file_name_jp"];

                if (info.IsStill == 1)
                {
                    // When IsStill is 1, the stillFile key is expected to be present.
                    info.StillFiles = ((string)data["story"][i]["stillFile"]).Split(',');

                    for (int j = 0; j < info.StillFiles.Length; ++j)
                    {
                        // Loading runs later in frames, so Set returns before any sprite is
                        // stored.
                        StartCoroutine(setStill(info.StillFiles[j]));
                    }
                }

                storyList.Add(info);
            }

            Debug.Log("storyList.Count = " + storyList.Count);

            playerEvi = data["player"]["evi"].AsInt;
            // Reads the camel-case key eventPoint, not the event_point key used elsewhere.
            playerEventPoint = data["player"]["eventPoint"].AsInt;

            Debug.Log("playerEvi = " + playerEvi);
            // This is logged only when the story array is not empty, after all the fields have been set.
            if (StList.Count > 0)
            {
                Debug.Log("StList[0].isRead = " + StList[0].IsRead);
            }
        }

        private IEnumerator setStill(string file)
        {
            var cachePath = SceneDataManager.Instance.GameData.CachePath;
            // Nothing is put between the path and the name, so CachePath has to end with a
            // separator.
            using (WWW www = new WWW("file://" + cachePath + file))
            {
                yield return www;

                AssetBundle bundle = www.assetBundle;
                if (bundle != null)
                {
                    // The sprite is the bundle asset named after the file plus ".jpg", stored
                    // under the bare file name.
                    ResourceManager.Stilles.Add (file, bundle.LoadAsset<Sprite>(string.Format("{0}.jpg",file)));
                    // Passing false frees the bundle but keeps the sprite that was loaded from it.
                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("StoryListManager: ");
                    print("Fail to Load: " + file);
                }
            }
        }

        public int StillCount()
        {
            int n = 0;

            for (int i=0; i<storyList.Count; ++i)
            {
                if (storyList[i].IsStill == 0)
                {
                    continue;
                }
                n++;
            }

            return n;
        }

        public void Delete()
        {

            for (int i=0; i<storyList.Count; ++i)
            {
                if (storyList[i].IsStill == 0)
                {
                    continue;
                }

                foreach (var file in storyList[i].StillFiles)
                {
                    // Only entries with a nonzero IsStill are visited, the same ones Set started
                    // loading.
                    AssetBundleFile.Unload(file, false);
                }
            }
        }
    }
}
