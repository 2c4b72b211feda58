/*
 * Plays story BGM by making a new copy of the template AudioSource for each track under this
 * object, so the old and new tracks overlap while the old one fades out. DONext reads the command
 * from the animation field, where "stop" fades the current track, and reads the track number from
 * wait. FinishProcess either hands the current source's GameObject to the manager for a puzzle, or
 * fades it out, destroys it and then clears the flags.
 */
using UnityEngine;
using DG.Tweening;

namespace Dialogue
{	
	// BGMクラス
	public class mDialogueBGMCtrl : mDialogueObjCtrl
	{
		public AudioSource BGMObj;								// Audio Sourceのプレハブ 代入必須
		private Transform bgmTrans;	
		/// <summary>
		/// The copy that is playing now; it is null before the first track and after a stop
		/// command.
		/// </summary>
		private AudioSource lastBGMObj;
		private int bgmIdx;
		public float BGMFadeTime = 1.0f;

		// 初期化
		public override void Initialize()
		{
			base.Initialize ();
			bgmTrans = gameObject.transform;

			bgmIdx = 0;
			BGMObj.volume = 1.0f;									// とりあえず音量最大
			BGMObj.loop = true;										// ループ
			BGMObj.playOnAwake = false;
			// The template itself stays silent, and only its copies play.
			BGMObj.Stop ();
		}

		// BGMが変わる時の処理
		public override void DONext(mainStory.Param mainStParam)
		{
			string comStart = mainStParam.animation.ToLower ();
			// wait is cast to int, which truncates toward zero, so a value of 2.7 selects BGM key
			// 2.
			int comElement = (int)mainStParam.wait;

			// コマンド：BGM停止だった場合
			if (comStart.Equals ("stop")) {
				if (lastBGMObj != null) {
					lastBGMObj.DOFade (0, BGMFadeTime);						// 前のBGMは消える
					lastBGMObj = null;
				}
				return;
			}

			AudioSource newBGM = Instantiate (BGMObj) as AudioSource;
			newBGM.transform.SetParent (bgmTrans, false);					// 親を指定 ローカル座標は0, 0, 0


			// もしBGMリストにマッチするコマンドがあればそれを入れる
			if (manager.BGMList.ContainsKey (comElement)) {
				newBGM.clip = manager.BGMList [comElement];
			} else {
				Debug.LogWarning ("mDialogueManager: このBGM名は登録されていないか、BGMの指定数値が不正です：　" + comElement);
			}

			// On a failed lookup the copy plays whatever clip it inherited from the template.
			newBGM.Play ();

			if (lastBGMObj != null) {
				// The old source is held in a local so that the callback still reaches it after
				// lastBGMObj is reassigned.
				AudioSource delObj = lastBGMObj;
				delObj.DOFade (0, BGMFadeTime).OnComplete (() => {
					Destroy (delObj);
					delObj.clip = null;	
				});																// 後ろのBGMが消えるとき
			}

			lastBGMObj = newBGM;
		}

		// BGMの終了時の処理
		public override void FinishProcess(bool isPuzzle)
		{
			if (!lastBGMObj)
				return;

			// In the puzzle case isFinish is not set and the track keeps playing for the manager
			// to reuse.
			if (isPuzzle) {
				manager.LastDialogueBGM = lastBGMObj.gameObject;				// パズル開始時にBGMを再開できるようにUtageManagerに保存しておく
			} else {
				isFinish = true;												// Call mDialogueManager のFinishStory()
				AudioSource delObj = lastBGMObj;
				delObj.DOFade (0, BGMFadeTime).OnComplete (() => {
					Destroy (delObj);
					isFinish = false;		
					inProcess = false;
				});																// 後ろのBGMが消えるとき
			}
		}

		// 始末
		public override void Destroy()
		{
			bgmTrans = null;
			BGMObj = null;
			lastBGMObj = null;
			manager = null;
		}
	} 
}
