/*
 * Keeps the parsed scenario lists for three categories, main, bonds and event, and loads their
 * banner sprites. Set clears ResourceManager.Banneres and appends one ScenarioInfo per JSON entry
 * to the matching list. It starts a banner load for each entry, then waits up to half a second for
 * the banners to reach the cache. Clear unloads the asset bundles named by the entries and empties
 * lists. Other code reaches the lists through Instance and the mList, bList and eList properties.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using torretroLib;
using multi;

namespace SubStorySelectScene {
    public class ScenarioListManager : MonoBehaviour {
        public static ScenarioListManager Instance;
        List<ScenarioInfo> MainScenarios = new List<ScenarioInfo>();
        List<ScenarioInfo> BondsScenarios = new List<ScenarioInfo>();
        List<ScenarioInfo> EventScenarios = new List<ScenarioInfo>();

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes made by callers show up here.
        /// </summary>
        public List<ScenarioInfo> mList {
            get { return MainScenarios; }
        }
        public List<ScenarioInfo> bList {
            get { return BondsScenarios; }
        }
        public List<ScenarioInfo> eList {
            get { return EventScenarios; }

        }
        /// <summary>
        /// Only the first instance to be enabled becomes Instance; later ones keep the earlier
        /// reference.
        /// </summary>
        void OnEnable() {
            if (Instance == null) {
                Instance = this;
            }
        }


        /// <summary>
        /// Unloads the bundle of each entry in all three lists, then empties only the list for type
        /// 0 (main), 1 (bonds) or 2 (event); any other type empties nothing and logs an error.
        /// </summary>
        public void Clear(int type) {
            for (int i = 0; i < MainScenarios.Count; i++) {
                LoadAsset.AssetBundleFile.Unload(MainScenarios[i].FileName);
            }
            for (int i = 0; i < BondsScenarios.Count; i++) {
                LoadAsset.AssetBundleFile.Unload(BondsScenarios[i].FileName);
            }
            for (int i = 0; i < EventScenarios.Count; i++) {
                LoadAsset.AssetBundleFile.Unload(EventScenarios[i].FileName);
            }

            if (type == 0) {
                MainScenarios.Clear();
            } else if (type == 1) {
                BondsScenarios.Clear();
            } else if (type == 2) {
                EventScenarios.Clear();
            } else {
                Debug.LogError("type is 0 or 1 or 2");
            }
        }

        /// <summary>
        /// Empties the banner cache, then each list in turn, so each Clear(int) call only unloads
        /// bundles of lists not yet emptied.
        /// </summary>
        public void Clear() {
            ResourceManager.Banneres.Clear();
            Clear(0);
            Clear(1);
            Clear(2);
        }

        public void Delete() {

        }

        /// <summary>
        /// Entries are appended to the existing lists, so call Clear first to avoid duplicates.
        /// Clearing the banner cache makes setBanner reload every banner.
        /// </summary>
        public IEnumerator Set(JSONNode data) {
            ResourceManager.Banneres.Clear();
            yield return StartCoroutine(SetData(data));
        }

        private IEnumerator SetData(JSONNode data) {
            // Returns at once only when all three keys are missing.
            if (data["main"] == null && data["bonds"] == null && data["event"] == null) {
                yield break;
            }
            for (int i = 0; i < data["main"].Count; i++) {
                ScenarioInfo info = new ScenarioInfo();
                info.Id = data["main"][i]["id"].AsInt;
                info.Title = (string)data["main"][i]["title"];
                info.TitleJpn = (string)data["main"][i]["titleJpn"];
                info.Type = data["main"][i]["title"].AsInt;
                info.Popular = data["main"][i]["popular"].AsInt;
                info.Intimacy = data["main"][i]["intimacy"].AsInt;
                info.FileName = (string)data["main"][i]["fileName"];
                // The banner load runs on its own without being awaited; the wait at the end of
                // SetData collects the results.
                StartCoroutine(setBanner(info.FileName));
                info.GalleryCharacter = (string)data["main"][i]["galleryCharacter"];
                info.BackgroundFile = (string)data["main"][i]["backgroundFile"];
                info.GalleryCount = data["main"][i]["galleryCount"].AsInt;
                info.DeliveryTime = (string)data["main"][i]["deliveryTime"];
                info.IsNew = data["main"][i]["isNew"].AsInt;
                info.Summary = (string)data["main"][i]["summary"];

                MainScenarios.Add(info);
            }
            Debug.Log("bonds count: " + data["bonds"].Count);
            for (int i = 0; i < data["bonds"].Count; i++) {
                ScenarioInfo info = new ScenarioInfo();
                info.Id = data["bonds"][i]["id"].AsInt;
                info.Title = (string)data["bonds"][i]["title"];
                info.TitleJpn = (string)data["bonds"][i]["titleJpn"];
                info.Type = data["bonds"][i]["title"].AsInt;
                info.Popular = data["bonds"][i]["popular"].AsInt;
                info.Intimacy = data["bonds"][i]["intimacy"].AsInt;
                info.FileName = (string)data["bonds"][i]["fileName"];
                Debug.Log("baner = " + info.FileName);
                StartCoroutine(setBanner(info.FileName));
                info.GalleryCharacter = (string)data["bonds"][i]["galleryCharacter"];
                info.BackgroundFile = (string)data["bonds"][i]["backgroundFile"];
                info.GalleryCount = data["bonds"][i]["galleryCount"].AsInt;
                info.DeliveryTime = (string)data["bonds"][i]["deliveryTime"];
                info.IsNew = data["bonds"][i]["isNew"].AsInt;
                // Only bonds entries read isOpen; main and event entries keep IsOpen at 0.
                info.IsOpen = data["bonds"][i]["isOpen"].AsInt;
                info.Summary = (string)data["bonds"][i]["summary"];
                BondsScenarios.Add(info);
            }
            for (int i = 0; i < data["event"].Count; i++) {
                ScenarioInfo info = new ScenarioInfo();
                info.Id = data["event"][i]["id"].AsInt;
                info.Title = (string)data["event"][i]["title"];
                info.TitleJpn = (string)data["event"][i]["titleJpn"];
                info.Type = data["event"][i]["title"].AsInt;
                info.Popular = data["event"][i]["popular"].AsInt;
                info.Intimacy = data["event"][i]["intimacy"].AsInt;
                info.FileName = (string)data["event"][i]["fileName"];
                StartCoroutine(setBanner(info.FileName));
                info.GalleryCharacter = (string)data["event"][i]["galleryCharacter"];
                info.BackgroundFile = (string)data["event"][i]["backgroundFile"];
                info.GalleryCount = data["event"][i]["galleryCount"].AsInt;
                info.DeliveryTime = (string)data["event"][i]["deliveryTime"];
                info.IsNew = data["event"][i]["isNew"].AsInt;
                info.Summary = (string)data["event"][i]["summary"];
                EventScenarios.Add(info);
            }

            // Checks once per frame until every banner is cached or 0.5 s of frame time has
            // passed, about 30 frames at 60 fps. A banner that fails to load is never added, so it
            // makes the wait run the full half second.
            float timeoutTime = 0.5f;
            float elapsed = 0;
            while (elapsed < timeoutTime && !BannerIsAvailable(data)) {
                yield return null;
                elapsed += Time.deltaTime;
            }
        }

        private IEnumerator setBanner(string file) {
            if (ResourceManager.Banneres.ContainsKey(file)) {
                yield break;
            }

            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))  {
                yield return www;
                AssetBundle bundle = www.assetBundle;
                if (bundle != null) {
                    ResourceManager.Banneres.Add(file, bundle.LoadAsset<Sprite>(string.Format("{0}.png", file)));
                    bundle.Unload(false);//AssetBundle本体のメモリを解放する
                } else {
                    // A failed load adds no entry, so ResourceManager.Banner returns null for that
                    // file.
                    Debug.LogError("ScenarioListManager: ");
                    print("Fail to Load: " + file);
                }
            }
        }

        /// <summary>
        /// True only when each fileName in all three categories has a cache entry; empty categories
        /// add no condition.
        /// </summary>
        private bool BannerIsAvailable(JSONNode data) {
            for (int i = 0; i < data["main"].Count; i++) {
                if (!ResourceManager.Banneres.ContainsKey((string)data["main"][i]["fileName"])) {
                    return false;
                }
            }
            for (int i = 0; i < data["bonds"].Count; i++) {
                if (!ResourceManager.Banneres.ContainsKey((string)data["bonds"][i]["fileName"])) {
                    return false;
                }
            }
            for (int i = 0; i < data["event"].Count; i++) {
                if (!ResourceManager.Banneres.ContainsKey((string)data["event"][i]["fileName"])) {
                    return false;
                }
            }
            return true;
        }
    }
}
