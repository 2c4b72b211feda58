/*
 * Plays a scripted dialogue scene from a mainStory row table loaded through mDialogueHelper. It
 * first preloads the character position list, BGM clips and background sprites, then walks the
 * rows and hands each one to the controller for its type. The first row of each new order number
 * waits for a tap, and the flag set by SkipDialogue ends both that wait and the row loop. After
 * the rows, the controllers finish, the PuzzleBG, PuzzleBGM and DialogueFinish events fire, and a
 * destroy pass releases every list and controller before the GameObject destroys itself. The
 * ctrlOK check, which polls every controller's IsOK, gates each phase change.
 */
namespace Dialogue
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using torretroLib;
	using multi;
	using LoadAsset;
	using UniRx;
	using UniRx.Triggers;

	public class mDialogueManager : MonoBehaviour
	{
		/// <summary>
		/// Order number of the last row that waited for a tap. It starts at -1, so the first row
		/// with any other order waits.
		/// </summary>
		int preOrder = -1;
		/// <summary>
		/// Character asset names downloaded for this dialogue. loadBGCo fills it, and
		/// DialogueDestroyCo hands the names to FileMoveWatcher and empties it.
		/// </summary>
		private List<string> charaName = new List<string>();

		public RectTransform SkipButton;

		[Header("各オブジェクトのコントローラ")]
		public mDialogueObjCtrl BGCtrl;
		public mDialogueObjCtrl BGMCtrl;
		public mDialogueObjCtrl SECtrl;
		public mDialogueObjCtrl CharacterCtrl;
		public mDialogueObjCtrl BalloonCtrl;
		public mDialogueObjCtrl InfoCtrl;
		public mDialogueObjCtrl CutInCtrl;
		public mDialogueObjCtrl PoemCtrl;

		private CanvasGroup mainCanvas;
		private AudioSource TapSoundSource;

		private bool isDialogueSkip;
		private bool isDialogueTap;

		/// <summary>
		/// The eight controllers, in the order Initialize adds them. ctrlOK, the preload callback,
		/// DialogueFinishCo and DialogueDestroyCo all walk this list.
		/// </summary>
		private List<mDialogueObjCtrl> DialogueCtrls;

		private Sprite lastBGSprite;
		private GameObject lastBGMObj;

		public Dictionary<string,Sprite> BackGroundList;
		public Dictionary<int,AudioClip> BGMList;
		public Dictionary<string,string> AudioFileNameList;
		public Dictionary<string,int> CharaPosList;

		public event Action<Sprite> PuzzleBGAction;
		public event Action<GameObject> PuzzleBGMAction;
		public event Action DialogueFinish;
		public event Action DialogueStart;

		/// <summary>
		/// Must run before DialoguePreLoadCo, because the preload callback and ctrlOK read
		/// DialogueCtrls. The canvas starts fully transparent until DialogueProcessCo fades it in.
		/// </summary>
		private void Initialize()
		{
			mainCanvas = GetComponent<CanvasGroup>();
			mainCanvas.alpha = 0;

			TapSoundSource = GetComponent<AudioSource>();
			DialogueCtrls = new List<mDialogueObjCtrl>();

			DialogueCtrls.Add(BGCtrl);
			DialogueCtrls.Add(BGMCtrl);
			DialogueCtrls.Add(CharacterCtrl);
			DialogueCtrls.Add(BalloonCtrl);
			DialogueCtrls.Add(InfoCtrl);
			DialogueCtrls.Add(CutInCtrl);
			DialogueCtrls.Add(PoemCtrl);
			DialogueCtrls.Add(SECtrl);

			this.isDialogueSkip = false;
			this.isDialogueTap = false;

			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButton(0))
				.Subscribe(_ => 
				{
					this.isDialogueTap = true;
				}
				)
				.AddTo(this);

			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonUp(0))
				.Subscribe(_ => 
				{
					this.isDialogueTap = false;
				}
				)
				.AddTo(this);
		}

		/// <summary>
		/// Loads and preloads only, then yields the mainStory as its last value. A caller can read
		/// it from Current and pass it to the StartDialogue overload that takes a callback. Unlike
		/// the other overload, this one leaves mDialogueHelper.isLocalResource unchanged.
		/// </summary>
		public IEnumerator ResourceLoadingDL(string dialogueName, bool daily)
		{
			// Loads the manifest and runs the download process only when DLManager reports no file
			// table yet.
			if (!DLManager.FiletableExsits())
			{
				yield return StartCoroutine(SingletonMonoBehaviour<DLManager>.Instance.LoadManifest());
				yield return StartCoroutine(SingletonMonoBehaviour<DLManager>.Instance.StartDLProcess());
			}

			// Running the helper through StartCoroutine and then reading ppp.Current gives the
			// helper's last yielded value; anything other than a mainStory counts as a load
			// failure.
			var ppp = mDialogueHelper.LoadMainStoryCo(dialogueName, this, daily);
			yield return StartCoroutine(ppp);
			mainStory mainSt = ppp.Current as mainStory;

			if(mainSt == null)
			{
				Debug.LogError(mDialogueHelper.LoadErrorText+dialogueName);

				// On failure the same events as a normal finish still fire, then the object
				// destroys itself without touching the controllers.
				if(PuzzleBGAction != null)
				{
					PuzzleBGAction(this.LastDialogueBackGround);
				}
				if(PuzzleBGMAction != null)
				{
					PuzzleBGMAction(this.LastDialogueBGM);
				}
				if(DialogueFinish != null)
				{
					DialogueFinish();
				}
				Destroy(this.gameObject);
				yield break;
			}

			Debug.Log("mDialogueManager: ダイアログを開始します: "+ dialogueName);

			Initialize();
			DialoguePreLoadCo(mainSt);

			// Waits until every controller reports IsOK before handing back the story.
			while(!ctrlOK)
			{
				yield return null;
			}

			yield return mainSt;
		}

		/// <summary>
		/// Plays an already-loaded story. The callback runs after the last row but before the
		/// finish and destroy passes, and this path always finishes as non-puzzle.
		/// </summary>
		public IEnumerator StartDialogue(mainStory mainSt, UnityEngine.Events.UnityAction callback, bool daily = false)
		{
			yield return StartCoroutine(DialogueProcessCo(mainSt, daily));

			callback();

			yield return StartCoroutine(DialogueFinishCo(false));
			yield return StartCoroutine(DialogueDestroyCo(false));
		}

		public IEnumerator StartDialogue(string dialogueName, bool isPuzzle = false, bool isTutorial = false, bool daialy = false)
		{
			// isLocalResource is a static member of mDialogueHelper, so the value set here stays
			// in place for later loads until something changes it.
			mDialogueHelper.isLocalResource = isTutorial;

			if (!DLManager.FiletableExsits())
			{
				yield return StartCoroutine(SingletonMonoBehaviour<DLManager>.Instance.LoadManifest());
				yield return StartCoroutine(SingletonMonoBehaviour<DLManager>.Instance.StartDLProcess());
			}

			var ppp = mDialogueHelper.LoadMainStoryCo(dialogueName, this, daialy);
			yield return StartCoroutine(ppp);
			mainStory mainSt = ppp.Current as mainStory;

			if(mainSt == null)
			{
				Debug.LogError(mDialogueHelper.LoadErrorText+dialogueName);

				if(PuzzleBGAction != null)
				{
					PuzzleBGAction(this.LastDialogueBackGround);
				}
				if(PuzzleBGMAction != null)
				{
					PuzzleBGMAction(this.LastDialogueBGM);
				}
				if(DialogueFinish != null)
				{
					DialogueFinish();
				}
				Destroy(this.gameObject);
				yield break;
			}

			Debug.Log("mDialogueManager: ダイアログを開始します: "+ dialogueName);

			Initialize();
			DialoguePreLoadCo(mainSt);
			while(!ctrlOK)
			{
				yield return null;
			}

			// The puzzle flag is passed to each controller's FinishProcess and to the destroy
			// pass.
			yield return StartCoroutine(DialogueProcessCo(mainSt));
			yield return StartCoroutine(DialogueFinishCo(isPuzzle));
			if (isPuzzle)
			{
				StartCoroutine(DialogueDestroyCo(isPuzzle));//パズル中はこのコルーチンが動いている間に
				//パズルの初期化を行いたいので yield return しない
			}
			else
			{
				yield return StartCoroutine(DialogueDestroyCo(isPuzzle));
			}
		}

		/// <summary>
		/// Acts only once; later calls see the flag and do nothing. The flag stops the tap wait in
		/// DialogueCo, and the row loop in DialogueProcessCo after the current row.
		/// </summary>
		public void SkipDialogue()
		{
			if (!isDialogueSkip)
			{
				SkipButton.DOAnchorPosY(-54f, 1f);
				isDialogueSkip = true;
			}
		}

		/// <summary>
		/// Background sprite passed to PuzzleBGAction when the dialogue finishes or fails to load.
		/// </summary>
		public Sprite LastDialogueBackGround
		{
			get
			{
				return lastBGSprite;
			}
			set
			{
				lastBGSprite = value;
			}
		}

		public GameObject LastDialogueBGM
		{
			get
			{
				return lastBGMObj;
			}
			set
			{
				lastBGMObj = value;
			}
		}

		public bool isSkip
		{
			get
			{
				return isDialogueSkip;
			}
		}

		private IEnumerator  DialogueProcessCo(mainStory mainSt, bool daily = false)
		{
			List<mainStory.Param> mainStParam = mainSt.param;

			// For daily stories, the loading overlay is stopped before the fade-in begins.
			if (daily)
			{
				yield return StartCoroutine(SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.StopMangaSprite());//NowLoadingフェイズを解除する
			}


			// The 0.5 s fade-in is not awaited, so rows start playing at once. DialogueStart fires
			// only when the fade completes, and daily stories also hide the overlay and end the
			// scene load at that point.
			mainCanvas.DOFade(1f,0.5f).OnComplete(()=>{

				if (DialogueStart != null)
				{
					DialogueStart();
				}
				if(daily)
				{
					SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.gameObject.SetActive(false);
					SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene();
				}
			});
			// Slides the skip button into view after a 0.2 s delay.
			SkipButton.DOAnchorPosY(0f, 0.5f).SetDelay(0.2f);

			for(int i = 0; i < mainStParam.Count; i++)
			{
				// Rows with order 0 are the BGM header rows read by loadBGMCo, not playable steps.
				if(mainStParam[i].order == 0)
				{
					continue;
				}
				yield return StartCoroutine(DialogueCo(mainStParam[i]));

				if(isDialogueSkip)
				{
					yield break;
				}
			}
		}

		private IEnumerator DialogueCo(mainStory.Param mainStParam)
		{
			int 	order = mainStParam.order;
			string 	type = mainStParam.type;
			string 	pos = mainStParam.position;
			string 	template = mainStParam.templateName;
			string 	anim = mainStParam.animation;
			double  wait = mainStParam.wait;
			string 	text = mainStParam.text;
			string 	talker = mainStParam.talker;

			// Only the first row of a new order waits for a tap; rows after it with the same order
			// play straight away. For example, orders 1, 1, 2 give a tap, no tap, then a tap. A
			// row with order -1 returns here undispatched whenever preOrder differs from it.
			if(this.preOrder != order)
			{
				if(order == -1)
				{
					yield break;
				}
				this.preOrder = order;
				while(true)
				{
					// GetMouseButtonDown is true only on the frame a press begins, so holding the
					// button does not keep advancing.
					if(Input.GetMouseButtonDown(0))
					{
						break;
					}
					if(isDialogueSkip)
					{
						yield break;
					}
					yield return null;
				}
			}


			// Each case hands the row to its controller, and most then poll that controller's IsOK
			// before going on. A type that matches no case dispatches nothing but still waits.
			switch(type)
			{
				case "背景":BGCtrl.DONext(mainStParam); break;
				case "吹き出し":
				// The tap sound plays for every balloon row except one whose animation is clear,
				// compared case-insensitively.
				if(!mainStParam.animation.ToLower().Equals("clear"))
				{
					TapSoundSource.Play();
				}
				// The balloon row is also passed to CharacterCtrl, but only after CharacterCtrl
				// reports IsOK, so a character still busy from an earlier row finishes first.
				BalloonCtrl.DONext(mainStParam); while(!CharacterCtrl.IsOK){ yield return null;} CharacterCtrl.DONext(mainStParam); break;
				case "キャラクター":CharacterCtrl.DONext(mainStParam); while(!CharacterCtrl.IsOK){ yield return null;} break;
				// Cut-in, info, poem and BGM rows set wait to 0, so their script wait is ignored
				// and the next row follows without delay.
				case "カットイン":CharacterCtrl.DONext(mainStParam); CutInCtrl.DONext(mainStParam); while(!CutInCtrl.IsOK){ yield return null;} wait = 0; break;
				case "情報":InfoCtrl.DONext(mainStParam); while(!InfoCtrl.IsOK){ yield return null;} wait = 0; break;
				case "ポエム":PoemCtrl.DONext(mainStParam); while(!PoemCtrl.IsOK){ yield return null;} wait = 0; break;
				case "BGM":BGMCtrl.DONext(mainStParam); wait = 0; break;
				case "SE":
				// SE and voice rows share SECtrl.
				case "ボイス": SECtrl.DONext(mainStParam); while(!SECtrl.IsOK){ yield return null;} break;
			}

			yield return new WaitForSeconds(waitTime(wait));
		}

		private IEnumerator DialogueFinishCo(bool isPuzzle)
		{
			// Slides the skip button back out over one second, the same move as SkipDialogue.
			SkipButton.DOAnchorPosY(-54f, 1f);

			for(int i = 0; i < DialogueCtrls.Count; i++)
			{
				DialogueCtrls[i].FinishProcess(isPuzzle);
			}

			// Listeners receive the last background sprite and BGM object, then DialogueFinish
			// fires, all before the fade-out.
			if(PuzzleBGAction != null)
			{
				PuzzleBGAction(this.LastDialogueBackGround);
			}
			if(PuzzleBGMAction != null)
			{
				PuzzleBGMAction(this.LastDialogueBGM);
			}
			if(DialogueFinish != null)
			{
				DialogueFinish();
			}

			// Waits until every controller reports IsOK after FinishProcess, then starts a 0.5 s
			// fade-out that is not awaited.
			while(!ctrlOK)
			{
				yield return null;
			}

			mainCanvas.DOFade(0f,0.5f);
		}

		private IEnumerator DialogueDestroyCo(bool isPuzzle, bool daily = false)
		{
			// This 0.5 s wait matches the fade-out started by DialogueFinishCo, so destruction
			// starts once the canvas is hidden.
			yield return new WaitForSeconds(0.5f);
			for(int i = 0; i < DialogueCtrls.Count; i++)
			{
				DialogueCtrls[i].Destroy();
			}

			// ctrlOK is polled while DialogueCtrls is still set; once the list is nulled, ctrlOK
			// returns true.
			while(!ctrlOK)
			{
				yield return null;
			}

			// リスト関連
			DialogueCtrls.Clear();
			DialogueCtrls = null;

			// DialogueController
			BGCtrl = null;
			BGMCtrl = null;
			SECtrl = null;
			CharacterCtrl = null;
			BalloonCtrl = null;
			InfoCtrl = null;
			CutInCtrl = null;
			PoemCtrl = null;

			mainCanvas = null;
			TapSoundSource = null;

			// デリゲート関連
			PuzzleBGAction = null;
			PuzzleBGMAction = null;

			lastBGSprite = null;
			lastBGMObj = null;

			LastDialogueBackGround = null;
			LastDialogueBGM = null;

			// The dictionaries exist at this point because each preload coroutine creates its own
			// before loading.
			BackGroundList.Clear();
			BackGroundList = null;

			CharaPosList.Clear();
			CharaPosList = null;

			BGMList.Clear();
			BGMList = null;

			AudioFileNameList.Clear();
			AudioFileNameList = null;

			DialogueFinish = null;

			// Each character name downloaded for this dialogue is registered with FileMoveWatcher
			// under the DialogueChara type before the list is emptied.
			for(int i = 0; i < this.charaName.Count; i++)
			{
				FileMoveWatcher.Add(FileMoveWatcher.FileType.DialogueChara, this.charaName[i]);
			}

			this.charaName.Clear();

			// Waiting one frame lets the Destroy calls take effect, so their assets count as
			// unused when UnloadUnusedAssets runs. The second collect after
			// WaitForPendingFinalizers also frees objects whose finalizers have just run.
			yield return null;
			Resources.UnloadUnusedAssets();
			GC.Collect();
	        GC.WaitForPendingFinalizers();
	        GC.Collect();

			Debug.Log("DialogueFinished");
			Destroy(this.gameObject);
		}


		#region Load
		/// <summary>
		/// Starts the three loads at once. Zip emits a single time, after each FromCoroutine
		/// observable has produced its value on completion, and only then are the controllers
		/// initialized, by which point loadBGCo has set their ParamNum counts. The method itself
		/// returns at once.
		/// </summary>
		private void DialoguePreLoadCo(mainStory mainSt)
		{
			IObservable<Unit> iCharaLoad =  Observable.FromCoroutine( () => loadCharaPosListCo());
			IObservable<Unit> iBgmLoad = Observable.FromCoroutine( () => loadBGMCo(mainSt));
			IObservable<Unit> iBgLoad = Observable.FromCoroutine( () => loadBGCo(mainSt));

			Observable.Zip(iCharaLoad, iBgmLoad, iBgLoad)
			.Subscribe(_=>{
							for(int i = 0; i < DialogueCtrls.Count; i++)
							{
								DialogueCtrls[i].Initialize();
							}
				});
		}

		private IEnumerator loadCharaPosListCo()
		{
			// Rebuilt on each call; on a load failure it stays empty and the failure is only
			// logged.
			CharaPosList = new Dictionary<string,int>();

			var charaposListCo = mDialogueHelper.LoadCharaPosListCo();
			yield return StartCoroutine(charaposListCo);

			var charaPosListFile = charaposListCo.Current as charaPosList;

			if(charaPosListFile != null)
			{
				for(int i = 0; i < charaPosListFile.charaList.Count; i++)
				{
					// Keys must be unique: Dictionary.Add throws on a repeated character key.
					CharaPosList.Add(charaPosListFile.charaList[i].key, charaPosListFile.charaList[i].pos);
				}
			}
			else
			{
				Debug.LogError(mDialogueHelper.LoadErrorText +"charaposlist");
			}
		}

		private IEnumerator loadBGMCo(mainStory mainSt)
		{
			AudioFileNameList = new Dictionary<string, string>(); // ダイアログ台本に記載されているBGM名と、そのBGM名に対応するファイル名の紐付け。
			var audioListLoadCo = mDialogueHelper.LoadAudioListCo();
			yield return StartCoroutine(audioListLoadCo);

			var audioListFile = audioListLoadCo.Current as dialogueAudioList;

			if(audioListFile != null)
			{
				for(int i = 0; i < audioListFile.audiolist.Count; i++)
				{
					// The same rule holds for audio keys: a repeated key throws.
					AudioFileNameList.Add(audioListFile.audiolist[i].key, audioListFile.audiolist[i].val);
				}
			}
			else
			{
				Debug.LogError(mDialogueHelper.LoadErrorText +"dialogueAudioList");
			}

			BGMList = new Dictionary<int,AudioClip>();
			// Only the leading rows with order 0 are scanned; the first row with another order
			// ends the loop. In those rows, type holds the BGM name and wait holds its number cast
			// to int, so a wait of 2 registers the clip under key 2.
			for(int i = 0; i < mainSt.param.Count; i++)
			{
				var param = mainSt.param[i];

				if(param.order == 0 )
				{
					// Each number is loaded once, and a row typed BGMNum is passed over.
					if(!BGMList.ContainsKey((int)param.wait) && param.type != "BGMNum")
					{
						string bgmFileName = string.Empty;
						string bgmKey = (string)param.type;

						if(AudioFileNameList.ContainsKey(bgmKey))
						{
							bgmFileName = AudioFileNameList[bgmKey];
						}
						else
						{
							Debug.LogError("mDialogueManager: このBGM名は登録されていないか、BGMの指定数値が不正です：\u3000"+ bgmKey );
							// An unknown name is logged and the row skipped, leaving its number
							// unregistered.
							continue;
						}

						var loadBGMCo = mDialogueHelper.LoadBGMCo(bgmFileName, this);
						yield return StartCoroutine(loadBGMCo);
						var bgmClip = loadBGMCo.Current as AudioClip;

						if(bgmClip == null)
						{
							Debug.LogError(mDialogueHelper.LoadErrorText+bgmFileName);
						}

						// A failed load still stores null under that number.
						BGMList.Add((int)param.wait, bgmClip);
					}
				}
				else
				{
					yield break;
				}
			}
		}

		private IEnumerator loadBGCo(mainStory mainSt)
		{
			// ダウンロードが必要なダイアログキャラクターの列挙

			BackGroundList = new Dictionary<string,Sprite>();
			// Walks every row. Background rows load their sprite once per templateName, while
			// balloon, character and cut-in rows add to their controller's ParamNum.
			for(int i = 0; i < mainSt.param.Count; i++)
			{
				var param = mainSt.param[i];
				switch(param.type)
				{
					case "背景":
					string bgFileName = (string)param.templateName;

					if (!BackGroundList.ContainsKey(bgFileName))
					{
						var loadSpriteCo = mDialogueHelper.LoadBGCo(bgFileName, this);
						yield return StartCoroutine(loadSpriteCo);
						var bgSprite = loadSpriteCo.Current as Sprite;

						if(bgSprite == null)
						{
							Debug.LogError(mDialogueHelper.LoadErrorText+bgFileName);
						}

						// A failed load stores null under that name too.
						BackGroundList.Add(bgFileName, bgSprite);
					}
					break;

					case "吹き出し":
					BalloonCtrl.ParamNum++;
					break;

					case "キャラクター":
					// Only character rows with an empty animation name a download. The file name
					// is the lowercased text, an underscore and templateName, so text Hero with
					// template 01 gives hero_01.
					if (param.animation == string.Empty)
					{
						string charaname = param.text.ToLower() + "_" + param.templateName;

						// A name is queued only when no file of that name is in
						// DLManager.CachePath and it is not already queued.
						if (!System.IO.File.Exists(DLManager.CachePath + charaname)
						&& !this.charaName.Contains(charaname)
						&& charaname != string.Empty)
						{
							Debug.Log("キャラクター名 : "+charaname);
							this.charaName.Add(charaname);
						}
					}
					CharacterCtrl.ParamNum++;
					break;

					case "カットイン":
					CutInCtrl.ParamNum++;
					break;
				}
			}
			var dl = SingletonMonoBehaviour<DLManager>.Instance;
			// When anything must be downloaded, the loading overlay is shown and its sprite
			// routine started before the files are fetched.
			if (this.charaName.Count > 0)
			{ SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.gameObject.SetActive(true);StartCoroutine(SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.GetMangaSprite()); }

			for (int i = 0; i < this.charaName.Count; i++)
			{
				// Downloads run one after another, and each call also gets the total count.
				yield return StartCoroutine(SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.WWWResourceLoad(this.charaName[i], this.charaName.Count));
			}

			if (this.charaName.Count > 0)
			{
				yield return StartCoroutine(SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.StopMangaSprite());//NowLoadingフェイズを解除する
				SingletonMonoBehaviour<SceneDataManager>.Instance.LoadManga.gameObject.SetActive(false);//オフにして次の読み込みに備える
			}
		}

		private bool ctrlOK
		{
			get{

				// A null list, as after DialogueDestroyCo, counts as ready.
				if(DialogueCtrls == null)
				{
					return true;
				}
				for (int i = 0; i < DialogueCtrls.Count; i++)
				{
					if (!DialogueCtrls[i].IsOK)
					{
						return false;
					}
				}
			 return true;
			}
		}
		#endregion Load

		/// <summary>
		/// Clamps any nonzero wait below 0.15 s, negatives included, up to 0.15; 0 stays 0. For
		/// example, 0.05 gives 0.15 and 1.2 gives 1.2.
		/// </summary>
		float waitTime(double wait){ float num; if (wait != 0 && wait < 0.15) { num = 0.15f; } else { num = (float)wait; } return num; }
	}
}
