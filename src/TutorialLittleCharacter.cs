/*
 * Runs a tap-through tutorial speech bubble. Activate starts tutorialStart, which shows the first
 * text, loads the Fukidashi sprite and, if enabled, the tap-to-next sprite from cached asset
 * bundles, then accepts taps. Each tap ends a WaitTap coroutine, and NextSlide advances state and
 * arms count. Update then fades the text out over fadetime frames, swaps in the next slide and
 * fades it back in. finished is set once state reaches num.
 */
using System.Collections;
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;

public class TutorialLittleCharacter : MonoBehaviour
{
	private IEnumerator GetSprite(string file, int num)
	{
		// Reads the bundle from the local cache path; if it fails to load, the sprite slot keeps
		// its previous value.
		using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + file))
		{
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null)
			{
				this.BundleSprite[num] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				// Unload(false) frees the bundle but keeps the sprite already loaded from it.
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("Tutorial: ");
				MonoBehaviour.print("Fail to Load: ");
			}
		}
		yield break;
	}

	public void Activate()
	{
		this.Fukidashi.SetActive(true);
		this.Fukidashi.GetComponent<Image>().enabled = false;
		base.StartCoroutine(this.tutorialStart());
	}

	public void Delete()
	{
		this.text.gameObject.SetActive(false);
		this.Fukidashi.SetActive(false);
		if (this.TapToNextOnOff)
		{
			this.TapToNext.SetActive(false);
		}
	}

	private void Update()
	{
		// count runs from 2*fadetime down to 0. With fadetime 10 and fadealpha 0.1, frames 20 to
		// 11 lower alpha by 1.0 in total. At 10 the slide text is swapped, and frames 10 to 1
		// raise alpha back, after which taps are accepted again.
		if (this.count > this.fadetime)
		{
			this.text.GetComponent<CanvasGroup>().alpha -= this.fadealpha;
			this.count--;
		}
		else if (this.count > 0)
		{
			if (this.count == this.fadetime)
			{
				this.SetSlide();
			}
			this.text.GetComponent<CanvasGroup>().alpha += this.fadealpha;
			this.count--;
			if (this.count == 0)
			{
				this.TapWaiting = true;
			}
		}
	}

	private void SetSlide()
	{
		if (this.state == this.num - 1 && this.TapToNextOnOff)
		{
			this.TapToNext.SetActive(true);
		}
		this.text.text = this.texts[this.state];
		// Each slide starts its own tap wait, which takes no tap until tutorialStart has shown the
		// bubble.
		base.StartCoroutine(this.WaitTap());
	}

	private void NextSlide()
	{
		this.TapWaiting = false;
		this.state++;
		if (this.state == this.num)
		{
			this.finished = true;
		}
		else
		{
			this.count = 2 * this.fadetime;
		}
	}

	public IEnumerator tutorialStart()
	{
		this.state = 0;
		this.SetSlide();
		yield return base.StartCoroutine(this.GetSprite(this.FukidashiName, 0));
		this.Fukidashi.GetComponent<Image>().sprite = this.BundleSprite[0];
		if (this.TapToNextOnOff)
		{
			yield return base.StartCoroutine(this.GetSprite("tap_to_next_tutorial", 1));
			this.TapToNext.GetComponent<Image>().sprite = this.BundleSprite[1];
		}
		this.Fukidashi.GetComponent<Image>().enabled = true;
		this.text.gameObject.SetActive(true);
		this.TapWaiting = true;
		yield break;
	}

	private IEnumerator WaitTap()
	{
		while (!this.OnOff || !this.TapWaiting || !Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
		this.NextSlide();
		yield break;
	}

	public GameObject Curtain;

	public GameObject Fukidashi;

	public string FukidashiName;

	public GameObject TapToNext;

	public bool TapToNextOnOff;

	public Text text;

	public string[] texts;

	public int state;

	public bool finished;

	public int num;

	private int count;

	private bool TapWaiting;

	public bool OnOff = true;

	public Sprite[] BundleSprite = new Sprite[2];

	private int fadetime = 10;

	private float fadealpha = 0.1f;
}
