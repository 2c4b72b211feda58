/*
 * Handles a tap on one carousel button. OnTap locks the button, saves the character id, freezes
 * the carousel and posts the id to scenarioAPI. OnFinish runs when the response arrives: if the
 * error check passes, the button moves to the selected spot and is stored as
 * SelectedObjectManager's MCharacter. The scenario window opens with the returned data, the
 * background changes to its select state and the character view is hidden. The button's click is
 * then switched to open the profile window.
 */
using System.Collections;
using multi;
using torretroLib;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SubStorySelectScene
{
    public class CharacterButton : MonoBehaviour
    {

        private Character character;

        private Vector3 selectedPosition;

        void Start()
        {
            // The x offset scales with aspect ratio, normalised by 1.78. On 1920x1080 (about
            // 1.778) it gives about -339.6, with y at -360.
            selectedPosition = new Vector3(-340f * Screen.width / Screen.height / 1.78f, -360f, 0f);
            gameObject.GetComponent<Button>().onClick.AddListener(OnTap);
            character = gameObject.GetComponent<Character>();

            // Every button does this in its Start, so the background is opened once per button.
            WindowsManager.Instance.CtrlDic[(int)CtrlType.BACKGROUND].Open((int)ViewState.OnView);
        }

        public void OnDestroy()
        {
            // Clears the shared selection whenever any button is destroyed, whichever one is
            // selected.
            SelectedObjectManager.Instance.MCharacter = null;
        }

        public void OnTap()
        {
            gameObject.GetComponent<Button>().interactable = false;

            //　選択したキャラクターを保持しておく
            PlayerPrefs.SetInt("substoryCharacterID", character.Id);

            // キャラクターが設定されていない状態かどうか確認
            if (!SubstoryDataSender.characterIsSpecified)
                gameObject.GetComponent<AudioPlayer>().AudioPlay();

            // Stops CharacterScrollCtrl from wrapping, snapping and rescaling while a scenario is
            // open.
            CharacterScrollCtrl.Instance.IsSelectingScenario = true;

            // Removing the listeners blocks repeat taps before the response; OnFinish adds
            // OnTapSelectedCharaButton instead.
            gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

            WWWForm form = new WWWForm();

            JsonData _params = new JsonData();

            _params["characterId"] = GetComponent<Character>().Id;

            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", _params.ToJson());

            StartCoroutine(NetworkManager.Post(OnFinish, form, "scenarioAPI", 0));
        }

        public void OnFinish(SimpleJSON.JSONNode data)
        {

            // When the error check fails, it returns with the button still locked and without a
            // listener.
            if (SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.ScenarioSelect, string.Empty, string.Empty) == false)
            {
                return;
            }

            Debug.Log("scenarioAPI = " + data["scenario"].Value);

            data = data["scenario"];

            StartCoroutine(MoveAndScale());

            SelectedObjectManager.Instance.MCharacter = gameObject;

            ScenarioWindowCtrl ctrl = WindowsManager.Instance.CtrlDic[(int)CtrlType.SCENARIO] as ScenarioWindowCtrl;
            StartCoroutine(ctrl.Open(data));

            WindowsManager.Instance.CtrlDic[(int)CtrlType.BACKGROUND].Close();

            WindowsManager.Instance.CtrlDic[(int)CtrlType.BACKGROUND].Open((int)ViewState.OnSelect);

            WindowsManager.Instance.CtrlDic[(int)CtrlType.CHARACTERYIEW].Hide(true);

            gameObject.GetComponent<Button>().onClick.AddListener(OnTapSelectedCharaButton);
        }

        /// <summary>
        /// true turns off every Image on this object and its children; false turns them all back
        /// on.
        /// </summary>
        public void Hide(bool isOn)
        {
            bool toggle;

            if (isOn == (toggle = true))
                foreach (Image image in GetComponentsInChildren<Image>())
                    image.enabled = false;
            else if (isOn == !toggle)
                foreach (Image image in GetComponentsInChildren<Image>())
                    image.enabled = true;
        }

        public void OnTapSelectedCharaButton()
        {
            gameObject.GetComponent<AudioPlayer>().AudioPlay();

            (WindowsManager.Instance.CtrlDic[(int)CtrlType.PROFILE] as ProfileWindowCtrl).Open(character.SystemName);

            WindowsManager.Instance.CtrlDic[(int)CtrlType.SCENARIO].Hide(true);
            WindowsManager.Instance.CtrlDic[(int)CtrlType.BACKGROUND].Hide(true);
        }


        IEnumerator MoveAndScale()
        {
            if (character.isNew)
                StartCoroutine(character.FadeoutNewImage(0f, 0.2f));

            float aspectRatio = (float)Screen.width / (float)Screen.height;
            // Final scale is 1 + coef. An aspect of 1.78 gives coef -0.03 and scale 0.97; an
            // aspect of 1.33 gives 0.24 and scale 1.24.
            float coef = -(aspectRatio - 1.73f) * 0.6f;

            Vector3 nowPos = transform.position;

            float tempDistance = Mathf.Abs(nowPos.x - selectedPosition.x);
            Vector3 tempScale = gameObject.GetComponent<RectTransform>().localScale;

            //Set Parant selected chara
            transform.SetParent((WindowsManager.Instance.CtrlDic[(int)CtrlType.CHARACTERYIEW] as CharacterViewCtrl).MSelectedCharaParent, true);

            // Moves at 2300 units per second and stops once within 0.5 units on x. If the button
            // starts that close, the loop never runs, so the division by tempDistance is never
            // reached with zero.
            float speed = 2300;

            while (Mathf.Abs(transform.position.x - selectedPosition.x) > 0.5f)
            {
                float step = Time.deltaTime * speed;
                transform.position = Vector3.MoveTowards(transform.position, selectedPosition, step);

                float percent = (tempDistance - Mathf.Abs(transform.position.x - selectedPosition.x)) / tempDistance;

                // Scale blends from the starting scale to 1 + coef, in step with the share of the
                // x distance already covered.
                float newScale = percent * (1 + coef) + (1 - percent) * tempScale.x;
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, 1f);

                yield return 0;
            }

            // The button is unlocked only after it reaches the selected position.
            gameObject.GetComponent<Button>().interactable = true;
        }
    }
}
