/*
 * Cross-fades the story background between two Image components and tracks which one is in front
 * through bgIdx. Initialize makes both images transparent and fades the black backing in. Each
 * DONext looks up a sprite by template name in the manager's background list, puts it on the
 * hidden image, fades the front image out and the hidden one in, then swaps the index.
 * FinishProcess may hand the front sprite back to the manager, then fades everything out and
 * clears isFinish and inProcess when the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Dialogue
{
	// 背景演出のクラス
	public class mDialogueBGCtrl : mDialogueObjCtrl
	{
		public Image[] BGImgs;										// 二つの背景を交互に入れ替えをする
		public Image BlackBG;										// 背景後ろの黒いGameObject
		public float BGFadeSpeed = 1.0f;							// 背景がきれるスピード
		/// <summary>
		/// Starts at 1 so that nextBGIdx is 0, and the first background goes into image 0.
		/// </summary>
		int bgIdx = 1;												// 現在使用しているBG Imageのインデックス
		private Color fadeOutCol = new Color (1, 1, 1, 0);			// フェードアウト描画用のカラー
		private string lastBGFileName;


		// 初期化
		public override void Initialize()
		{			
			base.Initialize ();
			bgIdx = 1;

			for (int i = 0; i < BGImgs.Length; i++) {				// 背景は見えないように
				BGImgs [i].color = fadeOutCol;
			}

			BlackBG.color = new Color (0, 0, 0, 0);					// 背景後ろは黒いGameObjectもフェードイン
			BlackBG.DOFade (1, BGFadeSpeed);							
		}

		// BGが変わる時の処理
		public override void DONext (mainStory.Param mainStParam)
		{
			string filename = mainStParam.templateName;		

			if (manager.BackGroundList.ContainsKey (filename)) {
				Sprite image = manager.BackGroundList [filename];
				// When the name is missing, the hidden image keeps whatever sprite it had, and it
				// still fades in below.
				BGImgs[nextBGIdx].sprite = image;
			} else {			
				Debug.LogWarning(mDialogueHelper.LoadErrorText + filename);
			}

			// フェードイン・アウト
			BGImgs [bgIdx].DOComplete ();											// 次の背景がフェードインした時に、もし前の背景がフェードインしているかチェック
			BGImgs [bgIdx].DOFade (0, BGFadeSpeed);									// フェードアウト
			BGImgs[nextBGIdx].DOFade(1, BGFadeSpeed);								// すぐにフェードイン

			bgIdx = nextBGIdx;															// 次の背景はフェードインした方なので、次々回のために入れ替え
			lastBGFileName = filename;
		}

		// BGの終了時の処理
		public override void FinishProcess(bool isPuzzle)		
		{
			isFinish = true;									// Call mDialogueManager のFinishStory()

			// Uses the last requested name even if that lookup failed, so a missing name still
			// passes this check.
			if (isBackGroundOK (lastBGFileName)) 
			{
				manager.LastDialogueBackGround = BGImgs[bgIdx].sprite;
			}
			
			// After DONext's swap, nextBGIdx is the image that was fading out, so it is made
			// transparent at once.
			BGImgs[nextBGIdx].color = fadeOutCol;				// Fade in 中だったので、もう次の背景隠す
			BlackBG.DOFade(0, BGFadeSpeed * 0.5f);
			// The flags stay set until this half-length fade ends, which is 0.5 s with the default
			// BGFadeSpeed of 1.0.
			BGImgs[bgIdx].DOFade(0, BGFadeSpeed * 0.5f).OnComplete (() => {
				isFinish = false;
				inProcess = false;
			});		// また背景を隠す			
		}

		// 始末
		public override void Destroy()
		{
			BGImgs = null;
			BlackBG = null;
			manager = null;
		}

		#region -private method

		// フェードイン処理終了時に呼ばれる
		private void bgFadeFinish()												
		{
			BGImgs [bgIdx].color = fadeOutCol;
			bgIdx = nextBGIdx;													
		}

		private int nextBGIdx
		{
			get 
			{
				// Toggles between 0 and 1 and so addresses only the first two entries of BGImgs.
				return bgIdx == 0 ? 1 : 0;
			}
		}


		private bool isBackGroundOK(string filename)
		{
			if (string.IsNullOrEmpty(filename)) {
				return false;
			}

			// BGがブラックや、パズル掛け合い画像になっていたら前のBGを入れないように
			if (filename.Equals("black") ||
				filename.Contains("dialogue_act"))
			{
				Debug.Log ("mDialogueManager: this BG must not be PuzzleBG: " + filename);
				return false;
			}

			return true;
		}
		#endregion
	}
}
