/*
 * Runs the party-edit tutorial step, which first loads the chibi, tap-to-next and finger sprites
 * from cached asset bundles. It then plays a dialogue and walks five phases that dim the screen
 * with Curtain, swap in serifs lines, bob a finger over the UI and wait for taps. Phases 3 and 5
 * reparent RootOfParty and RootOfHomeChara into the phase windows, and RootOfParty is moved back
 * to TrueRootOfParty at the end of phase 3. When all phases end it records tutorial progress 4,
 * clears UIImage's sprite cache and loads Home. serifs needs at least four entries.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using torretroLib;
using multi;
using DG.Tweening;

/// <summary>
/// チュートリアル5フェーズ目
/// パーティ編集ファイル
/// </summary>
public class Tutorial_PartySelect : MonoBehaviour
{
	/// <summary>
	/// Reused across yields; halfWait actually waits 0.2 seconds.
	/// </summary>
	WaitForSeconds oneWait = new WaitForSeconds(1.0f);
	WaitForSeconds halfWait = new WaitForSeconds(0.2f);

	// フェードアウト幕
	public Image Curtain;
	// チビキャラの会話ウィンドウ
	public WindowAnimation win;
	[Header("チビキャラ情報")]
	// チビキャラの親オブジェクト
	public Transform ChibiCharaTrans;
	/// <summary>
	/// Built in Init from ChibiCharaTrans; its sprite is assigned later by setTutorialImg.
	/// </summary>
	private Tutorial.ChibiCharaClass chibi;
	// チビキャラの会話配列
	public string[] serifs;
	// チビキャラ名
	public string charaName = "imaoji_fukidashi_tutorial";

	[Header("フェーズ3関係")]
	// 説明ウィンドウ
	public Transform phase3Win;
	/// <summary>
	/// Single slot filled by GetSprite with the finger sprite, shared by both finger images.
	/// </summary>
	Sprite[] BundleSprite = new Sprite[1];
	// 指でタップ画像
	public Image Finger_phase3;

	// UIのPartyCharaListCanvasの親
	public Transform RootOfParty;

	// UIのPartyCharaListCanvasのあるべき親
	public Transform TrueRootOfParty;

	[Header("フェーズ5関係")]
	// 指でタップ画像
	public Image Finger_phase5;

	// 説明ウィンドウ
	public Transform phase5Win;

	// ホームのキャラボタンを格納するオブジェクトを格納する親オブジェクト
	[SerializeField]
	Transform homeCharaParent;
	public Transform RootOfHomeChara;
	// 次へタップ画像
	public Image TapToNext;

	void Start()
	{
		// Init runs synchronously so the curtain is black and the prompts hidden before the
		// sequence starts.
		Init();
		StartCoroutine(MapTutorialProcessCo());
	}

	/// <summary>
	/// パーティ編集の初期化
	/// </summary>
	void Init()
	{
		chibi = new Tutorial.ChibiCharaClass(ChibiCharaTrans);
		chibi.ChangeText(serifs[0]);
		Curtain.color = Color.black;
		Finger_phase3.color = new Color(1, 1, 1, 0f);
		Finger_phase5.color = new Color(1, 1, 1, 0f);
		TapToNext.color = new Color(1, 1, 1, 0f);
		win.gameObject.SetActive(false);
	}

	IEnumerator MapTutorialProcessCo()
	{
		//大事なデータのダウンロード
		yield return StartCoroutine(LoadTutorialResourceCo());

		//Phase1 ダイアログ再生				
		yield return StartCoroutine(Phase1());

		//Phase2 パーティ編集画面を説明
		yield return StartCoroutine(Phase2());

		//Phase3 パーティ編集画面にある１枚目のカードに指誘導
		yield return StartCoroutine(Phase3());

		//Phase4 説明画面終了
		yield return StartCoroutine(Phase4());

		//Phase5 ホーム画面に移動
		yield return StartCoroutine(Phase5());

		// Progress is stored both in PlayerPrefs and in memory, and saved before the scene
		// changes.
		PlayerPrefs.SetInt ("istutorial", 4);
		SceneDataManager.Instance.PlayerData.isTutorial = 4;
		PlayerPrefs.Save();

		// Clears the static UIImage sprite cache before leaving the scene.
		UIImage.DeleteSprites();
		SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
	}

	/// <summary>
	/// ダイアログ再生
	/// </summary>
	/// <returns></returns>
	IEnumerator Phase1()
	{
		//ダイアログ生成
		Dialogue.mDialogueManager dialogueset = Resources.Load<Dialogue.mDialogueManager>("DialogueSet");

		//ダイアログ再生
		if (dialogueset != null)	
		{
			Dialogue.mDialogueManager dialogue = Instantiate (dialogueset);
			// Lifts the curtain when the dialogue ends; if DialogueSet is not found the dialogue
			// is skipped and the curtain stays black until Phase2 sets it to 0.75.
			dialogue.DialogueFinish += () => {Curtain.DOFade(0f, 1f);};
			yield return StartCoroutine(dialogue.GetComponent<Dialogue.mDialogueManager>().StartDialogue("tutorial6"));
		}

		yield return oneWait;
	}

	/// <summary>
	/// Phase2 パーティ編集画面を説明
	/// </summary>
	/// <returns></returns>
	IEnumerator Phase2()
	{
		win.Init();
		win.WindowOpenAnimation();
		Curtain.DOFade(0.75f , 1f);
		yield return oneWait;

		//タップ待ち
		while (true)
		{
			// GetMouseButton reports a held button, not a fresh click, so the one-second wait
			// before each loop is what spaces the prompts apart.
			if (Input.GetMouseButton(0))
				break;
			yield return null;
		}

		chibi.ChangeText(serifs[1]);
		yield return oneWait;

		//タップ待ち
		while (true)
		{
			if (Input.GetMouseButton(0))
			{
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.tap);
				break;
			}
			yield return null;
		}

		win.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
		Curtain.DOFade(0, 0.5f);
		yield return halfWait;
	}

	/// <summary>
	/// Phase3 パーティ編集画面にある１枚目のカードに指誘導
	/// </summary>
	/// <returns></returns>
	IEnumerator Phase3()
	{
		phase3Win.gameObject.SetActive(true);
		// Null if the finger bundle failed to load.
		Finger_phase3.sprite = BundleSprite[0];

		//キャラクターリストの親を移動
		RootOfParty.SetParent(phase3Win, false);
		RootOfParty.SetAsFirstSibling();

		//指の移動
		float srcpos = Finger_phase3.rectTransform.anchoredPosition.y;
		// Bobs the finger 3 units up and back each second with no end (loops -1, Yoyo).
		Finger_phase3.rectTransform.DOAnchorPosY(srcpos + 3 , 1).SetLoops(-1, LoopType.Yoyo);

		Finger_phase3.DOFade(1, 0.5f);
		yield return halfWait;

		Curtain.DOFade(0.75f, 0.5f);
		yield return oneWait;

		//セリフ変更
		chibi.ChangeText(serifs[2]);
		yield return oneWait;

		yield return halfWait;

		//消滅
		Curtain.DOFade(0, 0.5f);
		yield return halfWait;
		// Restores the list to its real parent; this phase waits on no tap, only about 3.6 seconds
		// of timed waits.
		RootOfParty.SetParent(TrueRootOfParty, false);
		Finger_phase3.DOFade(0, 0.5f);
		yield return oneWait;

	}

	/// <summary>
	/// Phase4 説明画面終了
	/// </summary>
	/// <returns></returns>
	IEnumerator Phase4()
	{
		win.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
		Curtain.DOFade(0.75f, 0.5f);
		yield return oneWait;

		//次へのタップ待ち
		while (true)
		{
			if (Input.GetMouseButton(0))
				break;
			yield return null;
		}

		// The phase 3 window is hidden only after the tap.
		phase3Win.gameObject.SetActive(false);
	}

	/// <summary>
	/// Phase5 ホーム画面に移動
	/// </summary>
	/// <returns></returns>
	IEnumerator Phase5()
	{
		phase5Win.gameObject.SetActive(true);

		chibi.ChangeText(serifs[3]);
		Finger_phase5.sprite = BundleSprite[0];
		// The home character root starts at alpha 0.6 and is then faded to full opacity.
		RootOfHomeChara.GetComponent<Image>().color = new Color(1, 1, 1, 0.6f);
		RootOfHomeChara.SetParent(homeCharaParent, false);
		RootOfHomeChara.SetAsFirstSibling();

		RootOfHomeChara.GetComponent<Image>().DOFade(1, 0.5f);
		yield return halfWait;

		float srcpos = Finger_phase5.rectTransform.anchoredPosition.y;
		Finger_phase5.rectTransform.DOAnchorPosY(srcpos + 3 , 1).SetLoops(-1, LoopType.Yoyo);

		Finger_phase5.DOFade(1, 0.5f);
		yield return oneWait;

		yield return halfWait;

		// Pulses the tap prompt with no end; the loops keep running until the scene changes.
		TapToNext.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);

		yield return halfWait;
		//タップ待ち
		while (true)
		{
			if (Input.GetMouseButton(0))
			{
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.tap);
				// A tap ends the phase and hands control back to MapTutorialProcessCo.
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// 資源コルーチン
	/// </summary>
	IEnumerator LoadTutorialResourceCo()
	{
		// The three loads run one after another, each reading a bundle named after its asset from
		// CachePath.
		yield return StartCoroutine(setTutorialImg(charaName));
		yield return StartCoroutine(setTapToNext("tap_to_next_tutorial"));
		yield return StartCoroutine(GetSprite("finger_tutorial", 0));
	}

	//吹き出しの文字にチビキャラ
	IEnumerator setTutorialImg(string filename)
	{
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
		{
			yield return www;
			var bundle = www.assetBundle;
			if (bundle != null)
			{
				// Unload(false) frees the bundle but keeps the sprite already loaded from it.
				chibi.ChibiCharaSprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
				bundle.Unload(false);
			}
			else
			{
				// On failure the error is only logged and the sprite stays unset.
				Debug.LogError("TutorialManager:");
				print("Fail to Load: " + filename);
			}
		}
	}

	//"TapToNext"の文字
	IEnumerator setTapToNext(string filename)
	{
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
		{
			yield return www;
			var bundle = www.assetBundle;
			if (bundle != null)
			{
				TapToNext.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
				TapToNext.SetNativeSize ();
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("TutorialManager:");
				print("Fail to Load: " + filename);
			}
		}
	}

	//指マークの読み込み
	IEnumerator GetSprite(string file, int num)
	{
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
		{
			yield return www;
			var bundle = www.assetBundle;
			if (bundle != null)
			{
				// num indexes BundleSprite, whose length is 1, so only 0 fits.
				BundleSprite[num] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("Tutorial: ");
				print("Fail to Load: ");
			}
		}
	}
}
