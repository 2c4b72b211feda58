/*
 * Per-character component on each carousel button. Init reads one server JSON entry into its
 * fields, sets the "new" and "event" badges, and starts loading the button sprite from the cached
 * bundle "<SystemName>_select". Every frame, Update keeps the image hidden until a sprite exists
 * and reapplies the badge flags. The two fade coroutines animate the new badge's alpha when a
 * button is selected or returned.
 */
using System.Collections;
using multi;
using torretroLib;
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
    public class Character : MonoBehaviour
    {

        Image image;

        [System.NonSerialized]
        public int Id;
        [System.NonSerialized]
        public string SystemName;
        [System.NonSerialized]
        public int StoryStatus;
        [System.NonSerialized]
        public int SortOrder;
        public bool isNew;
        public bool isEvent;

        /// <summary>
        /// Index of this character's entry in the server's "character" array. CharacterViewCtrl
        /// sets it before Init.
        /// </summary>
        [System.NonSerialized]
        public int nIndex;

        [SerializeField]
        public Image newImage;
        [SerializeField]
        public Image eventImage;
        private static Color alphaZero = new Color(1, 1, 1, 0);
        private static Color alphaMax = new Color(1, 1, 1, 1);


        public void Init(SimpleJSON.JSONNode data)
        {
            image = GetComponent<Image>();
            Id = data["id"].AsInt;
            SystemName = data["systemName"];
            StoryStatus = data["storyStatus"].AsInt;
            SortOrder = data["sort_order"].AsInt;
            // Both flags come from the same "isNew" field: 1 marks new and 2 marks event, so they
            // can't both be true.
            isNew = (data["isNew"].AsInt == 1) ? true : false;
            isEvent = (data["isNew"].AsInt == 2) ? true : false;

            newImage.enabled = isNew;
            eventImage.enabled = isEvent;

            StartCoroutine(loadResource());
        }

        void Update()
        {
            // The image stays fully transparent until loadResource assigns a sprite, so no blank
            // placeholder shows.
            if (image.sprite == null)
            {
                image.color = alphaZero;
            }
            else
            {
                image.color = alphaMax;
            }
            newImage.enabled = isNew;
            eventImage.enabled = isEvent;

        }

        void LateUpdate()
        {
            // Badge flags are applied again after all Update calls, so the flags win over other
            // changes to these images during the frame.
            newImage.enabled = isNew;
            eventImage.enabled = isEvent;
        }

        private IEnumerator loadResource()
        {
            string path = "file://" + SceneDataManager.Instance.GameData.CachePath + SystemName + "_select";

            using (var www = new WWW(path))
            {
                yield return www;

                // The bundle is null if the load failed; no sprite is set then and the image stays
                // invisible.
                var bundle = www.assetBundle;
                if (bundle != null)
                {
                    image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", SystemName + "_select"));

                    bundle.Unload(false);
                }
                else
                {
                    Debug.LogError("Character: ");
                    print("Fail to Load: " + SystemName);
                }
            }
        }

        /// <summary>
        /// Moves the new badge's alpha straight from 1 to the target alpha over the given time.
        /// With alpha 0 and time 0.2, it is 0.5 at 0.1 seconds. Nothing happens for characters that
        /// are not new.
        /// </summary>
        public IEnumerator FadeoutNewImage(float alpha, float time)
        {
            newImage.enabled = isNew;
            eventImage.enabled = isEvent;

            if (newImage.enabled == false)
                yield break;

            float elapsed = 0f;

            while (elapsed < time)
            {
                newImage.color = new Color(1f, 1f, 1f, 1f - (1 - alpha) / time * elapsed);
                elapsed += Time.deltaTime;
                yield return null;
            }

            // Sets the exact target alpha, since the loop stops short of the last step.
            newImage.color = new Color(1f, 1f, 1f, alpha);

            Debug.Log("Fadeout");
        }

        /// <summary>
        /// Raises the badge alpha from its current value to 1 over the given time; this reverses
        /// FadeoutNewImage.
        /// </summary>
        public IEnumerator FadeinNewImage(float time)
        {
            newImage.enabled = isNew;
            eventImage.enabled = isEvent;

            if (newImage.enabled == false)
                yield break;

            float elapsed = 0f;

            float initAlpha = newImage.color.a;

            while (elapsed < time)
            {
                newImage.color = new Color(1f, 1f, 1f, initAlpha + (1f - initAlpha) / time * elapsed);
                elapsed += Time.deltaTime;
                yield return null;
            }

            newImage.color = new Color(1f, 1f, 1f, 1f);
        }
    }
}
