/*
 * Runs the opening prologue scene, first preparing downloads on a first play (isTutorial == 0). On
 * a first play it downloads the first file, loads the stock table into FileMoveWatcher and starts
 * the remaining download before the scene loader finishes. It then hides the backdrop images and
 * starts StartPrologue, which awaits prologueExecute. prologueExecute fades in sky and building,
 * then shows each child group of ContextPanel in turn through contextFadeIn. Inside a group the
 * images reveal one at a time, because fadeFinish sets m_goNext and contextFadeIn polls it.
 * Afterwards the scene either hands off to the tutorial or plays four dialogue sheets and loads
 * Home.
 */
using UnityEngine;
using System.Collections;
using torretroLib;
using multi;
using DG.Tweening;
using Title;
using Dialogue;
using UnityEngine.UI;

public class PrologueManager : MonoBehaviour {
	public GameObject DialogueSet;
	/// <summary>
	/// Set by fadeInish's tween callback when one image finishes fading; contextFadeIn waits on it
	/// and resets it to false before the next image.
	/// </summary>
	private bool m_goNext = false;

	public Transform ContextPanel;
	public CanvasGroup ProloguePanel;
	public AudioSource BGM;
	[Header("Back Images")]
	public Image pattern;
	public Image building;
	public Image sky;
	public Image Obi;
	public Image Curtain;

	/// <summary>
	/// Number of context groups, taken from ContextPanel.childCount in Start; it bounds the loop in
	/// prologueExecute and identifies the last group in contextFadeIn.
	/// </summary>
	private int Phase = 0;

	/// <summary>
	/// フェードイン時間のアレパラ
	/// </summary>
	public float fadeInTime = 2f;

	/// <summary>
	/// White with zero alpha, so images set to it are invisible and untinted until DOFade raises
	/// alpha to 1.
	/// </summary>
	private Color m_Col = new Color(1f, 1f, 1f, 0f);

	public float skyMoveupTime = 20f;
	[Header("sky")]
	public float skyMoveUpY;

	[Header("building")]
	public float buildingFadeInTime = 5f;
	public float buildingMoveupTime = 15f;
	public float buildingMoveUpY;

	[Header("pattern")]
	public float patternFadeinTime = 10f;

	[Header("SEs")]
	public AudioSource WindSE;
	public AudioSource CrowdSE;

	IEnumerator Start()
	{
		//ノットユーザーリスの可能性を取っておく
		TitleManager.NotUsuallogin = true;

		// Only a first play prepares the download and stock bookkeeping.
		if (SceneDataManager.Instance.PlayerData.isTutorial == 0)
		{
			//ひとまず最初のファイルだけダウンロードする
			yield return StartCoroutine(DLManager.Instance.StartDLProcess(true));
		
			//リストの初期化
			StockDataTable stockFileList = new StockDataTable();
			yield return StartCoroutine(stockFileList.Load(this));
			// One StockCount per table entry in table order, e.g. entries with counts 5, 0 and 2
			// give [5, 0, 2].
			int[] fileCount = new int[stockFileList.All.Count];
			int counter = 0;
			foreach (StockDataMaster st in stockFileList.All)
			{
				fileCount[counter] = st.StockCount;
				counter++;
			}
			FileMoveWatcher.SetStockProcess(fileCount);
		}

		// Same condition again, so the bulk download starts only after the stock counts are
		// registered.
		if (SceneDataManager.Instance.PlayerData.isTutorial == 0)
		{
			//ファイルダウンロードの開始
			DLManager.Instance.StartDownLoadMethod();

			//GC時間を延長
			GCUpdate.StartGC(40);
		}

		// PlayBGM is handed to the scene loader as a callback rather than called here.
		SceneLoadManager.Instance.StartLoadScene(PlayBGM);

		GameAudioManager.SetAudioSource(ref BGM, GameAudioType.BGM);
		// Must be set before StartPrologue runs, since prologueExecute and contextFadeIn read it.
		Phase = ContextPanel.childCount;

		// Backdrops start transparent so prologueExecute can fade them in from zero.
		sky.color = m_Col;
		building.color = m_Col;
		pattern.color = m_Col;
		ProloguePanel.alpha = 0f;
		Curtain.gameObject.SetActive(true);

		SceneLoadManager.Instance.FinishLoadScene(false);
		StartCoroutine(StartPrologue());
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	private void PlayBGM()
	{
		// The wind loop starts silent and rises to volume 0.1 over 3 seconds.
		WindSE.loop = true;
		WindSE.volume = 0f;
		WindSE.Play();
		WindSE.DOFade(0.1f, 3f);
	}

	/// <summary>
	/// ふるシーン終了まてい
	/// </summary>
	/// <returns></returns>
	IEnumerator StartPrologue()
	{
		ProloguePanel.alpha = 1f;
		yield return StartCoroutine(prologueExecute());
		Debug.Log("PrologueManager: Finish Prologue");

		//ホームへ
		if (SceneDataManager.Instance.PlayerData.isTutorial == 0)
		{
			// The progress value is set before LoadTutorial is called.
			SceneLoadManager.Instance.tutorialProgress = 1;
			SceneLoadManager.Instance.LoadTutorial();
		}
		else
		{
			// Returning players get music faded out and the curtain closed, then four dialogue
			// sheets played in order, each awaited before the next starts.
			BGM.DOFade(0f, 1f);
			Curtain.DOFade(1f, 1f);
			string sheetName = "main0_1a";


			GameObject dialo = Instantiate(DialogueSet);
			yield return StartCoroutine(dialo.GetComponent<mDialogueManager>().StartDialogue(sheetName));
			DestroyImmediate(dialo);

			sheetName = "main0_1a1";
			GameObject dialo1 = Instantiate(DialogueSet);
			yield return StartCoroutine(dialo1.GetComponent<mDialogueManager>().StartDialogue(sheetName));
			DestroyImmediate(dialo1);

			sheetName = "main0_1b";
			GameObject dialo2 = Instantiate(DialogueSet);
			yield return StartCoroutine(dialo2.GetComponent<mDialogueManager>().StartDialogue(sheetName));
			DestroyImmediate(dialo2);

			sheetName = "main0_1b1";
			GameObject dialo3 = Instantiate(DialogueSet);
			yield return StartCoroutine(dialo3.GetComponent<mDialogueManager>().StartDialogue(sheetName));

			SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
		}
	}

	/// <summary>
	/// フェードインエフェクト全体
	/// </summary>
	/// <returns></returns>
	IEnumerator prologueExecute()
	{
		//空
		sky.DOFade(1f, 7f);
		// The curtain starts opening 1 second after the 7-second sky fade begins.
		yield return new WaitForSeconds(1);

		Curtain.DOFade(0f, 1f);

		//建物
		building.DOFade(1, buildingFadeInTime);
		building.rectTransform.DOAnchorPosY(buildingMoveUpY,
			buildingMoveupTime);

		//空移動
		sky.rectTransform.DOAnchorPosY(skyMoveUpY, skyMoveupTime);

		yield return new WaitForSeconds(1);

		CrowdSE.Play();

		// Each group is awaited fully; after the first group BGM starts once without looping, and
		// after the second the pattern fades in and the crowd sound restarts.
		int m_phase = 0;
		//コンテキスト
		while (m_phase < Phase)
		{
			yield return StartCoroutine(contextFadeIn(ContextPanel.GetChild(m_phase), m_phase));

			m_phase++;
			if (m_phase == 1)
			{
				BGM.loop = false;
				BGM.Play();
			}

			if (m_phase == 2)
			{
				startPatternFadeIn();
				CrowdSE.Play();
			}
		}
		// The closing fades take 1 second; the 2-second wait lets them finish before StartPrologue
		// continues.
		CrowdSE.Play();

		WindSE.DOFade(0f, 1f);
		CrowdSE.DOFade(0f, 1f);

		yield return new WaitForSeconds(2);
	}

	/// <summary>
	/// 模様フェードイン
	/// </summary>
	void startPatternFadeIn()
	{
		pattern.DOFade(1f, patternFadeinTime);
	}
	//////////////////////////////////////////////////
	/// Context Material
	//////////////////////////////////////////////////

	/// <summary>
	/// コンテキストフェードインループ
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="m_phase"></param>
	/// <returns></returns>
	IEnumerator contextFadeIn(Transform parent, int m_phase)
	{
		// The group's child count bounds the reveal loop; getChildObject also makes every image
		// transparent first.
		int contextnum = parent.childCount;
		Image[] context = getChildObject(parent);

		parent.gameObject.SetActive(true);
		int index = 0;

		//改変箇所
		float regulation = (m_phase + 1 != Phase) ? 0f : 1f;

		while (index < contextnum)
		{
			context[index].DOFade(1f, fadeInTime + regulation).OnComplete(fadeFinish);
			// Blocks until the tween's OnComplete sets m_goNext, so images appear strictly one
			// after another.
			while (!m_goNext)
				yield return null;

			index++;
			m_goNext = false;
		}

		//改変箇所
		float waitTime = (m_phase + 1 != Phase) ? 0.5f : 1.5f;
		yield return new WaitForSeconds(waitTime);
		// The group object must carry a CanvasGroup for this fade.
		parent.GetComponent<CanvasGroup>().DOFade(0, 1);

		//改変箇所
		float wait = (m_phase != 1) ? 1f : 2.5f;
		// The second group (m_phase == 1) stays active 2.5 seconds after its fade starts, others 1
		// second, before being deactivated.
		yield return new WaitForSeconds(wait);
		parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// フェード終わり
	/// </summary>
	void fadeFinish()
	{
		m_goNext = true;
	}

	/// <summary>
	/// このGameObjectにくっついてるImageを探す
	/// </summary>
	/// <returns>The child object.</returns>
	/// <param name="parent">Parent.</param>
	Image[] getChildObject(Transform parent)
	{
		// Each child must have an Image, since its colour is set straight away; results follow
		// child order.
		int childnum = parent.childCount;
		Image[] findChildObject = new Image[childnum];

		int index = 0;
		foreach (Transform child in parent)
		{
			findChildObject[index] = child.GetComponent<Image>();
			findChildObject[index].color = m_Col;
			index++;
		}
		return findChildObject;
	}

}
