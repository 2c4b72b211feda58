/*
 * Runs three tutorial sequences as coroutines: puzzle start, result and Kizuna. Each one first
 * calls TutorialInit and ends by fading the canvas group out, which deactivates the object. Their
 * phases alternate between slide tutorials run by TutorialSet and speech-bubble steps. A bubble
 * step loads a chibi sprite from an asset bundle in the cache path, sets the text and opens the
 * window. It then waits one second and polls each frame until the left mouse button is down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using torretroLib;
using multi;

public class PuzzleTutorial : MonoBehaviour {

	public TutorialManager TutorialSet;
	public WindowAnimation win;
	public UnityEngine.UI.Image Curtain;

	/// <summary>
	/// Cached yield instructions shared by every phase; halfWait lasts 0.3 seconds, matching the
	/// window fades used in StartPhase2 and KizunaPhase2.
	/// </summary>
	WaitForSeconds oneWait = new WaitForSeconds(1f);
	WaitForSeconds halfWait = new WaitForSeconds(0.3f);

	[Header("チビキャラ情報")]
	public Transform ChibiCharaTrans;

	public string start_phase1SlideFile = "npuzzle01_tutorial";
	[Header("パズルスタート関係")]
	public string[] start_chibiNames;
	public string[] puzzleStart_serifs;

	[Header("リザルト関係")]
	public string result_chibiNames = "aoyama_fukidashi_tutorial";
	public string[] result_serifs;
	public string result_phase3SlideFile = "result01_tutorial";
	Tutorial.ChibiCharaClass chibi;

	// Use this for initialization
	private void TutorialInit(){
		// chibi must exist before setTutorialImg assigns its sprite, which is why every public
		// coroutine calls this first.
		chibi = new Tutorial.ChibiCharaClass(ChibiCharaTrans);

		win.gameObject.SetActive(false);
		Curtain.color = new Color(0f,0f,0f,0.75f);
		// Fade-in of the whole tutorial; the matching fade to 0 at the end of each sequence calls
		// finish.
		GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
	}

	private void finish(){
		gameObject.SetActive(false);
	}

	//========================================================

	public IEnumerator PuzzleStartTutorialCo(){

		//チュートリアル初期化
		TutorialInit();

		// Each yield waits for the nested phase, including its input polling, so the phases run
		// strictly one after another.
		yield return StartCoroutine(StartPhase1());
		yield return StartCoroutine(StartPhase2());

		//終了
		GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(finish);
		yield break;
	}
	public IEnumerator ResultTutorialCo(){

		//チュートリアル初期化
		TutorialInit();

		yield return StartCoroutine(LoadTutorialResourceCo(result_chibiNames));
		chibi.ChangeText(result_serifs[0]);
		win.Init();
		win.WindowOpenAnimation();
		yield return oneWait;

		// GetMouseButton reports a held button, so a press still held when the one-second wait
		// ends leaves this loop on the first frame.
		while(true) {
			if(Input.GetMouseButton(0)){
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.tap);
				break;
			}
			yield return null;
		}

		yield return halfWait;

		//終了
		GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(finish);
		yield break;
	}

	public IEnumerator KizunaTutorialCo(){

		//チュートリアル初期化
		TutorialInit();

		yield return  StartCoroutine(KizunaPhase1());
		yield return  StartCoroutine(KizunaPhase2());

		//終了
		GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(finish);
		yield break;
	}


	//===========================================
	//フェーズ
	//===========================================
	//フェーズ1
	IEnumerator StartPhase1(){
		// One-slide list for TutorialSet; this phase resumes only when that slide tutorial has
		// finished.
		List<string> slides = new List<string>();
		slides.Add(start_phase1SlideFile);
		yield return StartCoroutine(TutorialSet.StartGimmickTutorial(slides));
		yield break;
	}


	//フェーズ2
	IEnumerator StartPhase2(){
		//初期キャラ
		yield return StartCoroutine(LoadTutorialResourceCo(start_chibiNames[0]));
		chibi.ChangeText(puzzleStart_serifs[0]);
		win.Init();
		win.WindowOpenAnimation();
		yield return oneWait;

		while(true) {
			if(Input.GetMouseButton(0)){
				break;
			}
			yield return null;
		}

		// The window fades out over 0.3 s and halfWait lets that finish before the text and sprite
		// are swapped; it then fades back in over 0.2 s.
		win.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
		yield return halfWait;

		//ふきだしだけ更新、左側固定
		chibi.ChangeText(puzzleStart_serifs[1]);
		yield return StartCoroutine(LoadTutorialResourceCo(start_chibiNames[1]));
		win.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
		yield return oneWait;

		while(true) {
			if(Input.GetMouseButton(0)){
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.tap);
				break;
			}
			yield return null;
		}

		yield return halfWait;
		yield break;
	}


	//フェーズ1
	IEnumerator KizunaPhase1(){
		// Reuses the result character with result_serifs[1], so result_serifs needs at least two
		// entries.
		yield return StartCoroutine(LoadTutorialResourceCo(result_chibiNames));
		chibi.ChangeText(result_serifs[1]);
		win.Init();
		win.WindowOpenAnimation();
		yield return oneWait;

		while(true) {
			if(Input.GetMouseButton(0)){
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.close);
				break;
			}
			yield return null;
		}
		// No trailing wait here, because KizunaPhase2 starts at once by fading the window out
		// itself.
		yield break;
	}

	//フェーズ2
	IEnumerator KizunaPhase2(){
		win.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
		// Clears the 0.75 dim set in TutorialInit over one second while the slide tutorial starts.
		Curtain.DOFade(0f, 1f);
		List<string> slides = new List<string>();
		slides.Add(result_phase3SlideFile);
		yield return StartCoroutine(TutorialSet.StartGimmickTutorial(slides));
		yield break;

	}

	//フェーズ3
	IEnumerator KizunaPhase3(){
		// Restores the 0.75 dim and shows result_serifs[2] with whatever sprite chibi already
		// holds, since nothing is loaded here.
		Curtain.DOFade(0.75f, 1f);

		chibi.ChangeText(result_serifs[2]);
		win.Init();
		win.WindowOpenAnimation();
		yield return oneWait;

		while(true) {
			if(Input.GetMouseButton(0)){
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.close);
				break;
			}
			yield return null;
		}

		yield return halfWait;
		yield break;
	}

	IEnumerator LoadTutorialResourceCo(string file){
		yield return StartCoroutine(setTutorialImg((file)));
	}

	IEnumerator setTutorialImg(string filename){
		string tutorialDirName = SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath;
		using (WWW www = new WWW ("file://" + tutorialDirName + filename)) {
			yield return www;
			var bundle = www.assetBundle;
			// The bundle's asset is named filename plus .png. Unload(false) frees the bundle but
			// keeps the loaded sprite. If the load fails, chibi keeps its previous sprite and the
			// tutorial continues.
			if(bundle){//ちび
				chibi.ChibiCharaSprite = bundle.LoadAsset<Sprite>( string.Format ("{0}.png", filename));
				bundle.Unload (false);
			}else{
				Debug.LogError("PuzzleTutorial:");
				print("Fail to Load: " + filename);
			}
		}
	}
}
