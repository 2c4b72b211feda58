/*
 * Runs the character select view. Start turns off multi-touch, reloads the story title sprites
 * into ResourceManager.StoryTitles and requests the character list from characterAPI. When the
 * list arrives, it builds a button for each published character, sorts the buttons by sort order,
 * lays them out and hands control to CharacterScrollCtrl. It may also start an event dialogue.
 * Open, Close and Hide show or hide the view through its CanvasGroup alpha and raycast blocking.
 */
using System.Collections;
using System.Collections.Generic;
using multi;
using torretroLib;
using LitJson;
using UnityEngine;
using System;
using UnityEngine.UI;
using Dialogue;

namespace SubStorySelectScene
{
    public class CharacterViewCtrl : WindowCtrl
    {
        [SerializeField] RectTransform mParent;
        [SerializeField] RectTransform mViewPort;

        public Transform MSelectedCharaParent;

        private CanvasGroup groups;

        public GameObject TutorialWinObj;

		[SerializeField]
		private CharacterEventDialogue characterEventDialogue;

        public override int id
        {
            get
            {
                return (int)CtrlType.CHARACTERYIEW;
            }
        }

        public override void Start()
        {
            Input.multiTouchEnabled = false;

            ResourceManager.StoryTitles.Clear();

            groups = GetComponent<CanvasGroup>();

            downloadStoryTitle();
            Init();
        }

        void Init()
        {
            // The tutorial window shows unless the player's tutorial state is exactly 5.
            TutorialWinObj.SetActive(!(SceneDataManager.Instance.PlayerData.isTutorial == 5));

            WWWForm form = new WWWForm();

            // Sends the JSON of an empty string as the params.
            JsonData _params = new JsonData(); _params = string.Empty;

            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", _params.ToJson());

            StartCoroutine(NetworkManager.Post(CharacterLoadFinish, form, "characterAPI", 0));
        }

        void downloadStoryTitle()
        {
            // やってる処理的には非常に無駄だけど、サムネイルが全部同じ名前で保存されるため、順番に読むことでキャッシュ保存を順次上書きする
            for (int i = 1; i <= 13; i++)
            {
                // Each title loads in its own coroutine, named story_title01 to story_title13 by
                // the "00" format.
                StartCoroutine(setStoryTitle(i));
            }
        }

        IEnumerator setStoryTitle(int i)
        {
            string path = "file://" + SceneDataManager.Instance.GameData.CachePath + "story_title" + i.ToString("00");

            using (var www = new WWW(path))
            {
                yield return www;

                // On a failed load the bundle is null, and that title is only logged, not added.
                var bundle = www.assetBundle;

                if (bundle != null)
                {
                    ResourceManager.StoryTitles.Add("story_title" + i.ToString("00"), bundle.LoadAsset<Sprite>(string.Format("{0}.png", "story_title" + i.ToString("00"))));

                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("CharacterViewCtrl: ");
                    print("Fail to Load: " + "story_title" + i.ToString("00"));
                }
            }
        }

        void CharacterLoadFinish(SimpleJSON.JSONNode node)
        {
            int count = node["character"].Count;

            float charaWidth = mViewPort.rect.width / 3;

            List<GameObject> characterList = CharacterObjListManager.Instance.mCharacterList;

            for (int i = 0; i < count; i++)
            {
                // Characters with storyStatus 0 get no button.
                if (node["character"][i]["storyStatus"].AsInt == 0) continue;

                // 公開ｽﾃｰﾀｽを見てキャラクター生成　
                characterList.Add(Instantiate(ResourceManager.CharacterButtonPrefab()));

                // disableだとできないらしい
                characterList[characterList.Count - 1].GetComponent<Button>().interactable = false;

                Character c = characterList[characterList.Count - 1].GetComponent<Character>();
                // Keeps the source index because skipped entries shift list positions. If entry 1
                // is skipped, the button at list index 1 gets nIndex 2.
                c.nIndex = i;
            }

            for (int i = 0; i < characterList.Count; i++)
            {
                Character characterCompo = characterList[i].GetComponent<Character>();

                characterCompo.Init(node["character"][characterCompo.nIndex]);

                // The second argument keeps each button's world position when it is reparented
                // under the row.
                characterList[i].transform.SetParent(mParent, true);
            }

            characterList.Sort((a, b) =>
            {
                // Sorts ascending by SortOrder; the placement below follows this sorted order.
                return a.GetComponent<Character>().SortOrder - b.GetComponent<Character>().SortOrder;
            });

            for (int i = 0; i < characterList.Count; i++)
            {
                // Three slots per viewport width, the same spacing that CharacterScrollCtrl uses.
                float newPos = charaWidth * i;

                characterList[i].transform.localPosition = new Vector3(newPos, 0, 0);
            }

            // Lets CharacterScrollCtrl.Update start wrapping and start the intro slide.
            CharacterScrollCtrl.Instance.IsFinishInstanciate = true;

            // Buttons stay locked until CharacterScrollCtrl's slide unlocks them.
            CharacterObjListManager.Instance.SetInteractable(false);

            SceneLoadManager.Instance.FinishLoadScene(false);

            // Plays a dialogue only when there is at least one event, the saved tutorial value is
            // 5 or more, and the first event's event_group_character_in is 0. Only the first event
            // is checked.
            if(node["eventList"].Count > 0 && PlayerPrefs.GetInt("istutorial") >= 5 && node["eventList"][0]["event_group_character_in"].AsInt == 0)
            {
                StartCoroutine(characterEventDialogue.StartDialogue(node["eventList"][0]["event_dialogue"]));
            }

            Debug.Log(node.ToString());
        }

        /// <summary>
        /// Finds the button whose Id matches the preset character id and taps it from code. It
        /// needs at least one button: if none match it uses the first, and if several match it uses
        /// the last.
        /// </summary>
        public void OpenScenarioWindow()
        {
            List<GameObject> characters = CharacterObjListManager.Instance.mCharacterList;

            GameObject target = characters[0];
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].GetComponent<Character>().Id == SubstoryDataSender.characterId)
                {
                    target = characters[i];
                }
            }

            target.GetComponent<CharacterButton>().OnTap();
        }

        public override void Open()
        {
            groups.alpha = 1.0f;
            groups.blocksRaycasts = true;
        }

        public override void Close()
        {
            groups.alpha = 0.0f;
            groups.blocksRaycasts = false;

            // Closing also empties the shared story title sprites that Start loaded.
            ResourceManager.StoryTitles.Clear();
        }

        public override void Hide( bool isOn )
        {
            bool toggle; 
            Debug.Log("CharacterViewCtrl.Hide", this);

            // false shows the view and lets it take input; true makes it transparent and lets taps
            // pass through.
            if (isOn == !(toggle = true))
            {
                groups.alpha = 1.0f;
                groups.blocksRaycasts = true;
            }
            else if (isOn == toggle)
            {
                groups.alpha = 0.0f;
                groups.blocksRaycasts = false;
            }
        }

        public void OnTapBack()
        {
            // Turns multi-touch back on, since Start turned it off for this scene, before going to
            // the home scene.
            Input.multiTouchEnabled = true;
            SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
        }
    }

}
