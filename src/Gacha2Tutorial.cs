/*
 * Gacha tutorial screen. When the saved tutorial step is 3 or less, it shows a curtain and plays
 * the dialogue file named in dialogueFileName. It then loads two tutorial sprites from asset
 * bundles and shows the speech bubble overlay. After the dialogue, the first mouse release
 * releases the gacha cache and returns home once the BGM fade ends.
 */
using System.Collections;
using multi;
using Dialogue;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Gacha2Tutorial : MonoBehaviour
{
    public GameObject BlackCurtain;
    public GameObject Sprite;
    public GameObject Gacha2TutorialObject;
    public Image TutorialImage;
    public GameObject FukidashiObject;
    public Image FukidashiImage;
    public GameObject TextObject;
    public GameObject TapToNextObject;
    public Image TapToNextImage;
    public Sprite[] BundleSprite = new Sprite[4];

    [Header("ダイアログ！")]

    /// <summary>
    /// ダイアログ表示時の幕
    /// </summary>
    public Image curtain;

    /// <summary>
    /// ダイアログ用ストーリーデータ保存ファイル名
    /// </summary>
    public string dialogueFileName;

    /// <summary>
    /// Set on the first accepted tap so the return home starts only once.
    /// </summary>
    bool clicked;

    /// <summary>
    /// Set only after the dialogue, so past step 3 the tap handler never fires.
    /// </summary>
    bool dialogueFinished;

	IEnumerator GetSprite(string file, int num)
    {
		using(WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
		{
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if(bundle != null)
			{
				BundleSprite[num] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("Gacha2Tutorial: ");
				print("Fail to Load: ");
			}
		}
	}

    IEnumerator Start()
    {

         // GetInt returns 0 for a missing key, so a player with no saved step sees the dialogue.
         if (PlayerPrefs.GetInt("istutorial") <= 3)
         {
         curtain.enabled = true;

         yield return StartCoroutine(DialogueExecute());

         dialogueFinished = true;

         yield return StartCoroutine(tutorialStart());
         }else{
         curtain.enabled = false;
         }
    }

    private IEnumerator DialogueExecute()
    {
        //対応するダイアログが入っているプレファブをロードして、ダイアログを開始する。
        var dialogueset = Resources.Load<mDialogueManager>("DialogueSet");

        // Without the DialogueSet resource the dialogue is skipped and the tutorial continues.
        if (dialogueset != null)
        {
            var dialoguemanagerobj = Instantiate(dialogueset) as mDialogueManager;
            yield return StartCoroutine(dialoguemanagerobj.GetComponent<mDialogueManager>().StartDialogue(this.dialogueFileName, false, false, false));
        }
    }

	public IEnumerator tutorialStart()
	{
        // This check reads PlayerData rather than PlayerPrefs, so the overlay can be hidden even
        // after the dialogue played.
        if (SceneDataManager.Instance.PlayerData.isTutorial >= 4)
        {
            Gacha2TutorialObject.SetActive(false);
            yield break;
        }
        // Sprites load one after another into slots 0 and 1 before the overlay objects are shown.
        yield return StartCoroutine(GetSprite("seki_fukidashi_tutorial", 0));
        FukidashiImage.sprite = BundleSprite[0];
        yield return StartCoroutine(GetSprite("tap_to_next_tutorial", 1));
        TapToNextImage.sprite = BundleSprite[1];

        BlackCurtain.SetActive(true);
        FukidashiObject.SetActive(true);
        TextObject.SetActive(true);
        TapToNextObject.SetActive(true);
	}

    private void Update()
    {
        // A tap while the sprites are still loading also counts, since only the dialogue has to be
        // finished.
        if (Input.GetMouseButtonUp(0) && !clicked && dialogueFinished)
        {
            clicked = true;
            Gacha.Gacha2Manager.CacheMemRelease();
            StartCoroutine(backing());
        }
    }
    private IEnumerator backing()
    {
        yield return StartCoroutine(Gacha.Gacha2PartyManager.fadeoutBGMAndDestroy());
        SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
    }
}
