/*
 * Shows a fading loading overlay. Enabling it fades the canvas group in and starts an endless
 * rotation on kurukuru; once the fade ends, Update cycles the text through nowLoadingContent once
 * per second. StopLoading fades it out, kills the rotation tween and deactivates the object, so
 * the next enable starts fresh.
 */
using torretroLib;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NowLoadingCtrl : MonoBehaviour
{
	private void OnEnable()
	{
		this.loadStart = false;
		this.timer = 0f;
		this.textindex = 0;
		this.canvasgroup.alpha = 0f;
		this.kurukuru.DORotate(new Vector3(0f, 0f, 359f), 4f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
		this.canvasgroup.DOFade(1f, 0.3f).OnComplete(delegate()
		{
			this.loadStart = true;
		});
	}

	private void Update()
	{
		if (this.loadStart)
		{
			this.timer += Time.deltaTime;
			if (this.timer > 1f)
			{
				this.NowLoadingText.text = this.nowLoadingContent[this.textindex];
				// Wraps after index 2, so the cycle goes 0, 1, 2, 0 and expects nowLoadingContent
				// to hold at least three entries.
				this.textindex = ((this.textindex != 2) ? (this.textindex + 1) : 0);
				this.timer = 0f;
			}
		}
	}

	public void StopLoading()
	{
		this.loadStart = false;
		this.canvasgroup.DOFade(0f, 0.3f).OnComplete(delegate()
		{
			DOTween.Kill(this.kurukuru, false);
			base.gameObject.SetActive(false);
		});
	}

	public CanvasGroup canvasgroup;

	public Text NowLoadingText;

	public RectTransform fuwafuwa;

	public RectTransform kurukuru;

	public string[] nowLoadingContent = new string[]
	{
		"Connecting.",
		"Connecting..",
		"Connecting..."
	};

	private bool loadStart;

	private float timer;

	private int textindex;
}
