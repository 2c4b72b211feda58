/*
 * Runs a three-page swipe tutorial in a horizontal ScrollRect whose pages sit at normalized
 * positions 0, 0.5 and 1. Activate starts tutorialStart, which loads ten sprites in turn from
 * cached asset bundles, places them on the arrow, bubble, card and text images, then resets the
 * scroll state. Each frame Update picks a page to snap to when the pointer is released and starts
 * LeftSlide or RightSlide. It also fades the page texts with the position and toggles the arrows.
 * A release on the last page records the tutorial step and loads Home.
 */
using System.Collections;
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSlide : MonoBehaviour {
	
	public GameObject Curtain;

	public ScrollRect ScrollRect;

	/// <summary>
	/// Seconds between slide steps; tutorialStart sets it to 0.01.
	/// </summary>
	private float CycleTime;
	private bool OnOff;
	/// <summary>
	/// Both the distance of each slide step and the dead zone around a page inside which Update
	/// snaps at once.
	/// </summary>
	private float ScrollWidth;
	/// <summary>
	/// Slide target, kept afterwards as the last chosen page that Update measures releases against.
	/// </summary>
	private float horizontalPosition;

	public GameObject PartySelectTutorialObject;
	public GameObject LeftYajirushi;
	public GameObject RightYajirushi;
	public Sprite[] YajirushiSprites;
	public Image[] YajirushiImages;
	public Sprite[] TutorialSprites;
	public Image [] TutorialImages;
	public GameObject FukidashiObject;
	public Image FukidashiImage;
	public GameObject[] TextObjects;
	public Image [] TextImages;
	public GameObject TapToNextObject;
	public Image TapToNextImage;
	private float AfterScrollPosition;
	private bool isLoad;

	/// <summary>
	/// GetSprite fills slots 0 to 9 by index; a failed load leaves its slot unchanged.
	/// </summary>
	public Sprite[] BundleSprite = new Sprite[10];

	/// <summary>
	/// Opens the bundle named file under the game cache path as a local file URL and loads the
	/// sprite named file plus .png into slot num. Unload(false) frees the bundle but keeps that
	/// sprite usable.
	/// </summary>
	IEnumerator GetSprite(string file, int num)
	{
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + file))
		{
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null)
			{
				BundleSprite[num] = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError ("PartySelectTutorial: ");
				print ("Fail to Load: ");
			}
		}
	}
	/// <summary>Activate Partyselect Tutorial</summary>
	public void Activate(){
		FukidashiObject.SetActive (true);

		foreach (GameObject obj in TextObjects) {
			obj.SetActive (true);
		}

		StartCoroutine (tutorialStart ());
	}

	public IEnumerator tutorialStart()
	{
		// Each load is awaited before the next starts, so every image is assigned before the
		// scroll state below is reset.
		yield return StartCoroutine(GetSprite("yajirushi01_tutorial", 0));
		YajirushiSprites[0] = BundleSprite[0];
		yield return StartCoroutine(GetSprite("yajirushi02_tutorial", 1));
		YajirushiSprites[1] = BundleSprite[1];

		for(int i=0; i<2; ++i)
		{
			YajirushiImages[i].sprite = YajirushiSprites[i];
		}

		yield return StartCoroutine(GetSprite("ima_fukidashi_tutorial", 2));
		FukidashiImage.sprite = BundleSprite[2];
		yield return StartCoroutine(GetSprite("tap_to_next_tutorial", 3));
		TapToNextImage.sprite = BundleSprite[3];

		yield return StartCoroutine(GetSprite("card01_tutorial", 4));
		TutorialSprites[0] = BundleSprite[4];
		yield return StartCoroutine(GetSprite("card02_tutorial", 5));
		TutorialSprites[1] = BundleSprite[5];
		yield return StartCoroutine(GetSprite("card03_tutorial", 6));
		TutorialSprites[2] = BundleSprite[6];

		for(int i=0; i<3; ++i)
		{
			TutorialImages[i].sprite = TutorialSprites[i];
		}	

		yield return StartCoroutine(GetSprite("cardtext_01_tutorial", 7));
		TextImages[0].sprite = BundleSprite[7];
		yield return StartCoroutine(GetSprite("cardtext_02_tutorial", 8));
		TextImages[1].sprite = BundleSprite[8];
		yield return StartCoroutine(GetSprite("cardtext_03_tutorial", 9));
		TextImages[2].sprite = BundleSprite[9];
		OnOff = false;
		horizontalPosition = 0.0f;
		ScrollWidth = 0.0333f;
		CycleTime = 1.0f/100.0f;

		// Stopping by name works because both slides are started by name.
		StopCoroutine ("LeftSlide");
		StopCoroutine ("RightSlide");

		Curtain.SetActive (true);
		FukidashiObject.SetActive (true);
		TextObjects [0].SetActive (true);
		TextObjects [1].SetActive (true);
		TextObjects [2].SetActive (true);
		ScrollRect.horizontalNormalizedPosition = 0.0f;
	}

	void Update () {
		// A new press halts any running slide so the user can drag freely.
		if(Input.GetMouseButtonDown(0)){
			StopCoroutine("LeftSlide");
			StopCoroutine("RightSlide");
		}else if(Input.GetMouseButtonUp(0)){
			AfterScrollPosition = ScrollRect.horizontalNormalizedPosition;
			// Scans page centres -0.5, 0, 0.5 and 1. A release up to 1/6 left of a centre slides
			// forward to it, up to 1/6 right slides back to it. In the middle third between two
			// centres, direction depends on distance from the last page. Example: last page 0,
			// release at 0.3; at i = 0 the band 0.167 to 0.333 matches and 0.3 exceeds 1/6, so it
			// slides forward to 0.5. From last page 0.5 the same release differs by -0.2 and
			// slides back to 0.
			for (int i = -1; i <= 2; i++) {
				if(ScrollRect.horizontalNormalizedPosition > (float)i*0.5f - 1.0f/6.0f && ScrollRect.horizontalNormalizedPosition < (float)i*0.5f - ScrollWidth){
					if(OnOff==false){
						OnOff = true;
						horizontalPosition = (float)i*0.5f;
						StartCoroutine("LeftSlide");
					}
					break;
				}else if(ScrollRect.horizontalNormalizedPosition > 0.0f && ScrollRect.horizontalNormalizedPosition < 1.0f && ScrollRect.horizontalNormalizedPosition > (float)i*0.5f + 1.0f/6.0f && ScrollRect.horizontalNormalizedPosition < (float)i*0.5f + 1.0f/3.0f && OnOff == false){ //OnOff cant be true. 
					OnOff = true;
					if(AfterScrollPosition-horizontalPosition > 1.0f/6.0f){
						horizontalPosition = (float)(i+1)*0.5f;
						StartCoroutine("LeftSlide");
					}else if(AfterScrollPosition - horizontalPosition < -1.0f/6.0f){
						horizontalPosition = (float)(i)*0.5f;
						StartCoroutine("RightSlide");
					}
					break;
				}else if(ScrollRect.horizontalNormalizedPosition < (float)i*0.5f + 1.0f/6.0f && ScrollRect.horizontalNormalizedPosition > (float)i*0.5f + ScrollWidth){
					if(OnOff==false){
						OnOff = true;
						horizontalPosition = (float)i*0.5f;
						StartCoroutine("RightSlide");
					}
					break;
				}else if(ScrollRect.horizontalNormalizedPosition <= (float)i*0.5f + ScrollWidth && ScrollRect.horizontalNormalizedPosition >= (float)i*0.5f - ScrollWidth){
					horizontalPosition = (float)i*0.5f;
					ScrollRect.horizontalNormalizedPosition = horizontalPosition;
				}
				OnOff = false;
			}
		}

		// Crossfades the texts: text 0 fades out over 0 to 0.25, text 1 fades in up to 0.5 and out
		// by 0.75, text 2 fades in up to 1. At 0.375 text 1 gets alpha 4 × 0.375 - 1 = 0.5.
		if(ScrollRect.horizontalNormalizedPosition < 0.0f){
			TextImages [0].color = Color.white;
			TextImages [1].color = Color.clear;
			TextImages [2].color = Color.clear;
		}else if(ScrollRect.horizontalNormalizedPosition >= 0.0f && ScrollRect.horizontalNormalizedPosition < 0.25f){
			TextImages [0].color = new Color (1.0f, 1.0f, 1.0f, -4.0f * ScrollRect.horizontalNormalizedPosition + 1);
			TextImages [1].color = Color.clear;
			TextImages [2].color = Color.clear;
		}else if(ScrollRect.horizontalNormalizedPosition >= 0.25f && ScrollRect.horizontalNormalizedPosition < 0.5f){
			TextImages [0].color = Color.clear;
			TextImages [1].color = new Color (1.0f, 1.0f, 1.0f, 4.0f * ScrollRect.horizontalNormalizedPosition - 1.0f);
			TextImages [2].color = Color.clear;
		}else if(ScrollRect.horizontalNormalizedPosition >= 0.5f && ScrollRect.horizontalNormalizedPosition < 0.75f){
			TextImages [0].color = Color.clear;
			TextImages [1].color = new Color (1.0f, 1.0f, 1.0f, -4.0f * ScrollRect.horizontalNormalizedPosition + 3.0f);
			TextImages [2].color = Color.clear;
		}else if(ScrollRect.horizontalNormalizedPosition >= 0.75f && ScrollRect.horizontalNormalizedPosition < 1.0f){
			TextImages [0].color = Color.clear;
			TextImages [1].color = Color.clear;
			TextImages [2].color = new Color (1.0f, 1.0f, 1.0f, 4.0f * ScrollRect.horizontalNormalizedPosition - 3.0f);
		}else{
			TextImages [0].color = Color.clear;
			TextImages [1].color = Color.clear;
			TextImages [2].color = Color.white;
		}


		// Arrows change only within 0.01 of a page and otherwise keep their last state.
		if(ScrollRect.horizontalNormalizedPosition > -0.01f && ScrollRect.horizontalNormalizedPosition < 0.01f){
			LeftYajirushi.SetActive(false);
			RightYajirushi.SetActive (true);
		}
		if(ScrollRect.horizontalNormalizedPosition > 0.49f && ScrollRect.horizontalNormalizedPosition < 0.51f){
			LeftYajirushi.SetActive(true);
			RightYajirushi.SetActive (true);
		}
		if(ScrollRect.horizontalNormalizedPosition > 0.99f && ScrollRect.horizontalNormalizedPosition < 1.01f){
			LeftYajirushi.SetActive(true);
			RightYajirushi.SetActive (false);
			TapToNextObject.SetActive (true);
			// Stores tutorial step 4 in PlayerPrefs and the shared player data, then loads Home;
			// isLoad blocks repeat requests.
			if(Input.GetMouseButtonUp(0)&&!isLoad){
				isLoad = true;
				PlayerPrefs.SetInt("istutorial", 4);
				SceneDataManager.Instance.PlayerData.isTutorial = 4;
				PlayerPrefs.Save();
				Debug.Log("PlayerPrefsのistutorial = 4");
				SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
			}
		}else{
			TapToNextObject.SetActive (false);
		}
	}

	/// <summary>
	/// Adds ScrollWidth every CycleTime until within one step of the target, then takes one final
	/// step clamped to it. From 0.3 toward 0.5 it reaches about 0.4998; the last step gives about
	/// 0.533, clamped to 0.5. A press exits at once without that final step.
	/// </summary>
	IEnumerator LeftSlide(){
		StopCoroutine ("RightSlide");
		while(ScrollRect.horizontalNormalizedPosition < horizontalPosition - ScrollWidth){
			if(Input.GetMouseButtonDown(0)){
				yield break;
			}
			ScrollRect.horizontalNormalizedPosition += ScrollWidth;
			yield return new WaitForSeconds(CycleTime);
		}
		ScrollRect.horizontalNormalizedPosition += ScrollWidth;
		if(ScrollRect.horizontalNormalizedPosition > horizontalPosition){
			ScrollRect.horizontalNormalizedPosition = horizontalPosition;
		}
		yield break;
	}
	/// <summary>
	/// Mirror of LeftSlide that lowers the position; each stops the other so only one moves the
	/// view.
	/// </summary>
	IEnumerator RightSlide(){	
		StopCoroutine ("LeftSlide");
		while(ScrollRect.horizontalNormalizedPosition > horizontalPosition + ScrollWidth){
			if(Input.GetMouseButtonDown(0)){
				yield break;
			}
			ScrollRect.horizontalNormalizedPosition -= ScrollWidth;
			yield return new WaitForSeconds(CycleTime);
		}
		ScrollRect.horizontalNormalizedPosition -= ScrollWidth;
		if(ScrollRect.horizontalNormalizedPosition < horizontalPosition){
			ScrollRect.horizontalNormalizedPosition = horizontalPosition;
		}
		yield break;
	}

}
