/*
 * Shows short info texts in two fixed slots. A script row fades a line in; a clear row or the end
 * of the dialogue fades both slots out. Busy state is reported through inProcess and isFinish.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Dialogue
{
	// 情報（画面の右上・左下に出す場所や時間などの表示）のクラス
	public class mDialogueInfoCtrl : mDialogueObjCtrl
	{
		public Text[] InfoTexts;									// [0] info1 右上, [1] info2 左下
		public float InfoFadeTime = 0.5f;

		// 初期化
		public override void Initialize()
		{
			base.Initialize ();
			for (int i = 0; i < InfoTexts.Length; i++) {
				InfoTexts [i].text = string.Empty;
				InfoTexts [i].color = new Color (1, 1, 1, 0);
			}
		}

		// 情報が変わる時の処理
		public override void DONext(mainStory.Param mainStParam)
		{
			// clear は表示中の情報を消す
			if (mainStParam.animation.ToLower ().Equals (mDialogueHelper.DIALOGUE_ANIM_CLEAR)) {
				for (int i = 0; i < InfoTexts.Length; i++) {
					InfoTexts [i].DOFade (0, InfoFadeTime);
				}
				return;
			}

			// Rows with the INFO2 template go to slot 1; every other template goes to slot 0.
			Text info = InfoTexts [mainStParam.templateName == mDialogueHelper.DIALOGUE_TEMP_INFO2 ? 1 : 0];
			inProcess = true;
			// DOKill(false) stops an older fade without running its OnComplete, so that fade can't
			// clear inProcess while the new fade is still running.
			info.DOKill (false);
			info.text = mainStParam.text;
			info.color = new Color (1, 1, 1, 0);
			info.DOFade (1, InfoFadeTime).OnComplete (() => {
				inProcess = false;
			});
		}

		// 情報の終了時の処理
		public override void FinishProcess(bool isPuzzle)
		{
			isFinish = true;
			Tweener fade = null;
			for (int i = 0; i < InfoTexts.Length; i++) {
				InfoTexts [i].DOKill (false);
				fade = InfoTexts [i].DOFade (0, InfoFadeTime * 0.5f);
			}
			// fade stays null only when InfoTexts is empty, and then the flags reset at once.
			// Otherwise only the last slot's fade is awaited; every slot shares the same duration.
			if (fade == null) {
				isFinish = false;
				inProcess = false;
				return;
			}
			fade.OnComplete (() => {
				isFinish = false;
				inProcess = false;
			});
		}

		// 始末
		public override void Destroy()
		{
			InfoTexts = null;
			manager = null;
		}
	}
}
