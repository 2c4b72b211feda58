/*
 * Runs the sideways character carousel once CharacterViewCtrl has built and laid out the buttons.
 * Each frame Update wraps buttons around the ends so the row seems endless, and it scales each
 * button by its distance from the centre. On the first frame it opens the character view and
 * slides the row in. After that slide it can open the scenario window for a character chosen in
 * advance, and while nothing is pressed it eases the nearest button to the viewport centre.
 * Setting IsSelectingScenario freezes all of this.
 */
using System.Collections;
using System.Collections.Generic;
using multi;
using torretroLib;
using SubStorySelectScene;
using UnityEngine;

/*
チャラインスタンス
↓
スクロールイネーブル判定（インスタンスがオンになる前にスクロールをオンにしている）
↓
ビュー、キャラのアニメ（アニメーション完了時にIsFinishedAnimeフラグをオンに）
↓
フラグ判定がオンならスクロールイネーブルをオンにする
*/


public enum DragObjectType
{
    SCENARIO, PROFILE, TAKING, COMPLETE, UNSELECTED, SERVANTS_WINDOW
}

public class CharacterScrollCtrl : MonoBehaviour
{

    public static CharacterScrollCtrl Instance;

    [SerializeField] RectTransform mViewPort;
    [SerializeField] RectTransform mParent;

    /// <summary>
    /// Set by CharacterViewCtrl.CharacterLoadFinish after the buttons are placed; until then Update
    /// does nothing.
    /// </summary>
    public bool IsFinishInstanciate;
    /// <summary>
    /// Set by CharacterButton.OnTap; while true, Update skips wrapping, snapping and rescaling.
    /// </summary>
    public bool IsSelectingScenario;

    bool IsStartedAnime;
    bool IsFinishedAnime;

    /// <summary>
    /// Keeps OpenScenarioAtStart to a single run.
    /// </summary>
    bool IsOpenedScenario;

    void OnEnable()
    {
        if (Instance == null) Instance = this;
    }

    void Update()
    {
        if (!IsFinishInstanciate) return;

        if (IsSelectingScenario) return;

        // Wrapping runs every frame, even during the intro slide, so no gap shows at either end.
        Infinize();

        if (!IsStartedAnime)
        {
            IsStartedAnime = true;
            WindowsManager.Instance.CtrlDic[(int)CtrlType.CHARACTERYIEW].Open();
            StartCoroutine(Animate());
        }

        if (IsFinishedAnime)
        {
            if (SubstoryDataSender.characterIsSpecified && !IsOpenedScenario)
                StartCoroutine(OpenScenarioAtStart());

            // Set on the first frame after the slide ends, so the check above passes at most once.
            IsOpenedScenario = true;

            // Snapping only happens with no mouse button held and no touches, so it never fights a
            // drag.
            if (!Input.GetMouseButton(0) && Input.touchCount <= 0)
                AutoRefinePos();

        }

        CharactersReScale();
    }

    // キャラクター指定時の章選択画面起動
    IEnumerator OpenScenarioAtStart()
    {     
        //タッチ機能を切る
        CharacterObjListManager.Instance.SetInteractable(false);

        // Waits half a second, then opens the window by making the matching button act as if
        // tapped.
        yield return new WaitForSeconds(0.5f);

        GetComponent<CharacterViewCtrl>().OpenScenarioWindow();
    }

    void CharactersReScale()
    {
        List<GameObject> characterList = CharacterObjListManager.Instance.mCharacterList;

        for (int i = 0; i < characterList.Count; i++)
        {
            // Uses the absolute world x, so the distance is measured from world x = 0.
            float distance = Mathf.Abs(characterList[i].transform.position.x);

            // Only buttons within one viewport width are rescaled; buttons farther out keep their
            // last scale.
            if (distance >= 0 && distance <= mViewPort.rect.width) {

                float minScale = 0.65f;
                // Scale runs linearly from 1.15 at distance 0 down to 0.65 at one full viewport
                // width. For example, half a width away gives 0.5 * 0.5 + 0.65 = 0.9.
                float newScale =  (1 - distance / mViewPort.rect.width) * (1.15f - minScale) + minScale;
                characterList[i].GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, 1f);
            }
        }
    }

    void LocalPosReset()
    {
        List<GameObject> characterList = CharacterObjListManager.Instance.mCharacterList;
        // Three slots per viewport width; a width of 900 gives slots 300 apart.
        float charaWidth = mViewPort.rect.width / 3;

        for (int i = 0; i < characterList.Count; i++)
        {
            float newPos = charaWidth * i;

            characterList[i].transform.localPosition = new Vector3(newPos, 0, 0);
        }
    }

    /// <summary>
    /// Runs on return from scenario select. It fades the new badge back in, puts the selected
    /// button back under the row's parent at its current world position, and lays every button out
    /// on the grid again.
    /// </summary>
    public void OnBackFromScenarioSelect()
    {
        Character characterCompo_ = SelectedObjectManager.Instance.MCharacter.GetComponent<Character>();
        if (characterCompo_.isNew)
            StartCoroutine(characterCompo_.FadeinNewImage(0.2f));

        SelectedObjectManager.Instance.MCharacter.transform.SetParent(mParent, true);

        SelectedObjectManager.Instance.MCharacter.GetComponent<Character>().newImage.enabled = SelectedObjectManager.Instance.MCharacter.GetComponent<Character>().isNew;
        LocalPosReset();
    }

    /// <summary>
    /// Treats the list as a ring. For each button near the viewport, if its neighbour in list order
    /// lies on the wrong side, the neighbour is moved to the slot right next to it. With five
    /// buttons at 0 to 1200 and slots 300 wide, when button 0 nears the viewport, button 4 at 1200
    /// is moved to -300.
    /// </summary>
    void Infinize()
    {
        List<GameObject> characterList = CharacterObjListManager.Instance.mCharacterList;
        float charaWidth = mViewPort.rect.width / 3;

        for (int i = 0; i < characterList.Count; i++)
        {
            float distanceFromVP = characterList[i].transform.position.x - mViewPort.transform.position.x;

            if (-charaWidth < distanceFromVP)
            {
                // In C#, (0 - 1) % Count is -1, so the next line wraps it to the last index.
                int c = (i - 1) % characterList.Count;

                if (c < 0) c += characterList.Count;

                if (characterList[i].transform.localPosition.x < characterList[c].transform.localPosition.x)
                {
                    characterList[c].transform.localPosition = new Vector3(characterList[i].transform.localPosition.x - charaWidth, characterList[c].transform.localPosition.y, characterList[c].transform.localPosition.z);
                }
            }

            if (distanceFromVP < charaWidth)
            {
                int c = (i + 1) % characterList.Count;

                if (c < 0) c += characterList.Count;

                if (characterList[i].transform.localPosition.x > characterList[c].transform.localPosition.x)
                {
                    characterList[c].transform.localPosition = new Vector3(characterList[i].transform.localPosition.x + charaWidth, characterList[c].transform.localPosition.y, characterList[c].transform.position.z);
                }
            }
        }
    }

    void AutoRefinePos()
    {
        List<GameObject> characterList = CharacterObjListManager.Instance.mCharacterList;
        // Starts as a full viewport width and serves as the search limit. It then shrinks to the
        // best distance found, so the nearest button within one width wins; index 0 is the default
        // if none is that close.
        float charaWidth = mViewPort.rect.width;
        int targetIndex = 0;

        // 最も近傍のキャラを探す
        for (int i = 0; i < characterList.Count; i++)
        {
            if (Mathf.Abs(mViewPort.transform.position.x - characterList[i].transform.position.x) < charaWidth)
            {
                charaWidth = Mathf.Abs(mViewPort.transform.position.x - characterList[i].transform.position.x);
                targetIndex = i;
            }
        }

        float speed = 500;
        float moveF = speed * Time.deltaTime;

        // Moves only when the gap is larger than one frame's step, so the row stops instead of
        // shaking around the centre. At 500 units per second and a deltaTime of 0.016, the step is
        // 8.
        if (Mathf.Abs(mViewPort.transform.position.x - characterList[targetIndex].transform.position.x) > moveF)
        {
            // A positive gap means the button is left of the viewport, so the parent moves right;
            // a negative gap moves it left.
            if (mViewPort.transform.position.x - characterList[targetIndex].transform.position.x > 0) mParent.transform.position += new Vector3(speed * Time.deltaTime, 0, 0);

            if (mViewPort.transform.position.x - characterList[targetIndex].transform.position.x < 0) mParent.transform.position -= new Vector3(speed * Time.deltaTime, 0, 0);
        }
    }

    IEnumerator Animate()
    {
        Debug.Log("Start Animate");

        float charaWidth = mViewPort.rect.width / 3;
        List<GameObject> charas = CharacterObjListManager.Instance.mCharacterList;
        // Needs at least one character. If no id matches, the first button is the target; if
        // several match, the last one wins.
        GameObject target = charas[0];

        Debug.Log("SubstoryDataSender.characterIsSpecified" + SubstoryDataSender.characterIsSpecified);

        if (SubstoryDataSender.characterIsSpecified) // キャラクター指定して起動してきたかどうか
        {
            for (int i = 0; i < charas.Count; i++)
            {
                if (charas[i].GetComponent<Character>().Id == SubstoryDataSender.characterId)
                {
                    target = charas[i];
                    Debug.Log("target id = " + charas[i].GetComponent<Character>().Id);
                }
            }
        }
        else
        {
            // 前選択したキャラを選択する
            for (int i = 0; i < charas.Count; i++)
            {
                // Without a preset character, the id saved by CharacterButton.OnTap is used; the
                // default is 1.
                if (charas[i].GetComponent<Character>().Id == PlayerPrefs.GetInt("substoryCharacterID", 1))
                {
                    target = charas[i];
                    Debug.Log("target id = " + charas[i].GetComponent<Character>().Id);
                }
            }
        }

        mParent.transform.position = new Vector3(-target.transform.position.x, mParent.transform.position.y, 0);

        // Start point for the slide, five slot widths to the left.
        Vector3 targetPos = mParent.transform.position + new Vector3(-charaWidth * 5, 0, 0);

        // Waits one frame before starting the tween.
        yield return 0;

        Hashtable moveHash = new Hashtable();

        moveHash.Add("position", new Vector3(targetPos.x, mParent.transform.position.y, 0));
        moveHash.Add("time", 1f);
        moveHash.Add("delay", 0.1f);
        moveHash.Add("easeType", iTween.EaseType.easeAtCharacterSelect);
        moveHash.Add("oncomplete", "AnimationEnd");
        moveHash.Add("oncompletetarget", mParent.gameObject);

        // MoveFrom animates from the given position back to the current one, so the row slides in
        // from the left over 1 second after a 0.1 second delay.
        iTween.MoveFrom(mParent.gameObject, moveHash);

        yield return null;
        // Waits one second after starting the tween, then treats the slide as finished and lets
        // Update go on.
        yield return new WaitForSeconds(1.0f);

        Debug.Log("FinishedAnime");
        IsFinishedAnime = true;

        // With a preset character the buttons stay locked, because OpenScenarioAtStart taps one
        // automatically.
        if (!SubstoryDataSender.characterIsSpecified)
            CharacterObjListManager.Instance.SetInteractable(true);
    }
}
