/*
 * Holds static sprite caches keyed by name, plus helpers that load sprites and prefabs from
 * Resources. The dictionary getters return null on a missing key instead of throwing. Banneres is
 * filled and cleared by ScenarioListManager. Being static, the caches are not tied to any instance
 * of this component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SubStorySelectScene {
    public class ResourceManager : MonoBehaviour {
        //stilles : 大(立ち絵)
        public static List<string> stillName = new List<string>();

        public static Dictionary<string, Sprite> Stilles = new Dictionary<string, Sprite>();
        public static Dictionary<string, Sprite> BackGround = new Dictionary<string, Sprite>();
        public static Dictionary<string, Sprite> Banneres = new Dictionary<string, Sprite>();//バナー画像
        public static Dictionary<string, Sprite> StoryTitles = new Dictionary<string, Sprite>();
        public static Dictionary<string, Sprite> SpecialStoryTitles = new Dictionary<string, Sprite>();
        public static Dictionary<string, Sprite> StoryButtones = new Dictionary<string, Sprite>();
        public static Dictionary<string, Sprite> Profiles = new Dictionary<string, Sprite>();

        /// <summary>
        /// Logs every cached key before the lookup, then returns null and logs the name when it is
        /// missing.
        /// </summary>
        public static Sprite Still(string s) {
            Debug.Log("Still key 一覧");
            foreach (string key in Stilles.Keys) {
                Debug.Log(key);
            }
            if (!Stilles.ContainsKey(s)) {
                Debug.Log("not found:" + s);
                return null;
            }
            return Stilles[s];
        }

        public static Sprite GalleryBackGround(string s) {
            if (BackGround.ContainsKey(s)) {
                return BackGround[s];
            }
            return null;
        }
        public static Sprite Banner(string s) {
            if (Banneres.ContainsKey(s)) {
                return Banneres[s];
            }
            return null;
        }

        /// <summary>
        /// Loads the prefab at Prefabs/characterButton; the as cast gives null if the asset is
        /// missing or is not a GameObject.
        /// </summary>
        public static GameObject CharacterButtonPrefab() {
            return Resources.Load("Prefabs/characterButton") as GameObject;
        }

	    public static Sprite StoryTitle(string s) {
		    if(StoryTitles.ContainsKey(s)) {
			    return StoryTitles[s];
		    }
		    return null;
	    }

        public static Sprite SpecialStoryTitle(string s) {
            if (SpecialStoryTitles.ContainsKey(s)) {
                return SpecialStoryTitles[s];
            }
            return null;
        }

	    public static Sprite StoryButton(string s) {
		    if (StoryButtones.ContainsKey (s)) {
			    return StoryButtones[s];
            }
            return null;
	    }

        /// <summary>
        /// Looks up s + "_profiles", so Profile("x") reads the entry "x_profiles".
        /// </summary>
        public static Sprite Profile(string s) {
            string key = s + "_profiles";
            if (Profiles.ContainsKey(key)) {
                return Profiles[s + "_profiles"];
            }
            return null;
        }

        public static AudioClip BGM(string s) {
            AudioClip c = null;

            return c;
        }

        /// <summary>
        /// Resources.Load returns null when no sprite exists at Sprites/UtageStart/&lt;s&gt;.
        /// </summary>
        public static Sprite UtageStartingBackground(string s) {
            Debug.Log("s = " + s);
            return Resources.Load<Sprite>("Sprites/UtageStart/" + s);
        }
        //UTAGEスタート画面のストーリー番号
        public static Sprite UtageStartStoryNumber(int num) {
            // Pads num to two digits: 7 loads cover_title_story07, 12 loads cover_title_story12.
            return Resources.Load<Sprite>("Sprites/UtageStart/cover_title_story" + (num).ToString("00"));
        }
    }

}
