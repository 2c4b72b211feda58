/*
 * Builds the event achievement-reward window from the current map's achievement list. On the first
 * open only, it reads the entries, fills the event banners and the point total, and starts a
 * coroutine that creates the reward boxes and icons over several frames. Boxes whose threshold is
 * below the map's total event points are dimmed and their "GetImg" images are collected into
 * getImgList. StartGetImgAnim later animates those images in and then pulses them, and
 * getImgInActive stops and hides them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using torretroLib;
using multi;

public class AchieveWindow : MonoBehaviour {

	public WindowAnimation win;

	[Header("達成報酬オブジェクト")]
	public GameObject AchieveBoxObj;
	public GameObject AchieveIconObj;
	public Transform AchieveBoxTrans;

	public Font HeartFont;

	[Header("イベント画像用")]
	public Image[] EventImgs;
	public Text EventPointAll;

	/// <summary>
	/// Achievement entries taken from the map's event list on first open. They are read in order,
	/// so equal thresholds must sit next to each other to share a box.
	/// </summary>
	private MapAchieve[] info;
	/// <summary>
	/// Set only when the build coroutine reaches its end, so until then each open starts the
	/// reading and building again.
	/// </summary>
	private bool isLoaded;

	private WaitForSeconds halfWait = new WaitForSeconds(0.2f);

	private List<Image> getImgList;

	void Start(){
	}

	public void SetWindow_Active(){
		if (!isLoaded) {
			info = MapSceneManager.manager.mapCreator.Map.eventList.achieve;
			setEventImg();
			StartCoroutine (setAchieveElementObj ());
		} 

		win.Init();
		win.WindowOpenAnimation();

		GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.open);

	}

	public void SetWindow_InActive(){
		win.WindowCloseAnimation();
	}

	/// <summary>
	/// Consecutive entries with the same achieve_from share one box. For example, thresholds 100,
	/// 100, 200 give two boxes, and the first holds two icons. A threshold that comes back after a
	/// different one opens a fresh box.
	/// </summary>
	IEnumerator setAchieveElementObj(){
		if (info == null) {
			yield break;
		}

		GameObject PreObj = null;
		int PreAchieveFrom = 0;

		int totalPoint = MapSceneManager.manager.mapCreator.Map.eventPointAll;

		for(int i = 0;i<info.Length;i++) {
			MapAchieve achieve = info[i];

			//達成報酬ボックス
			int achieveFrom = achieve.achieve_from; 
			// A box opens for the first entry whatever its threshold, and again whenever the
			// threshold changes.
			if (PreObj == null || achieveFrom != PreAchieveFrom) {
				GameObject achieveBox = Instantiate (AchieveBoxObj);
				achieveBox.SetActive (true);
				achieveBox.transform.SetParent (AchieveBoxTrans, false);
				achieveBox.transform.FindChild ("EventPointCount").GetComponent<Text> ().text = achieveFrom.ToString ();

				// The comparison is strict: with 100 total points, a box at 100 is not marked as
				// obtained, but a box at 99 is.
				if (totalPoint > achieveFrom) {
					setGetImg (achieveBox.transform);
				}

				PreObj = achieveBox;
				PreAchieveFrom = achieveFrom;
			}

			//報酬アイコン
			GameObject achieveIcon = Instantiate (AchieveIconObj);
			achieveIcon.SetActive (true);
			// PreObj is always set by this point, because the first entry always creates a box.
			achieveIcon.transform.SetParent (PreObj.transform.FindChild ("Cards"), false);
			achieveIcon.transform.FindChild ("Name").GetComponent<Text> ().text = achieve.bonus_name;
			//アイコン判別
			Image img = achieveIcon.GetComponent<Image> ();
			Text achieveNumText = achieveIcon.transform.FindChild ("EventPointCount").GetComponent<Text> ();

			switch (achieve.bonus_type) {
			case 1:
			// For types 1 and 5 the loop waits for the asset bundle load to finish before it
			// builds the next icon, so icons are created one after another.
			case 5: //キャラ・アーカイブ系はAssetBundle

				yield return StartCoroutine(LoadIconSprite(achieve.card_icon_name, img));
				break;
			case 2://エビデンス
				img.sprite = Resources.Load<Sprite> ("Sprite/cardIcon/eviIcon");
				achieveNumText.text = achieve.bonus_count.ToString ();
				achieveNumText.gameObject.SetActive (true);
				break;
			case 3: //クリスタル
				img.sprite = Resources.Load<Sprite> ("Sprite/cardIcon/crystalIcon");
				achieveNumText.text = achieve.bonus_count.ToString ();
				achieveNumText.gameObject.SetActive (true);

				break;
			case 4: //ハート
				img.sprite = Resources.Load<Sprite> ("Sprite/cardIcon/heartIcon");
				achieveNumText.font = HeartFont;
				achieveNumText.text = achieve.bonus_count.ToString ();
				achieveNumText.gameObject.SetActive (true);
				break;

			}

			// Waits one frame per entry so the creation is spread over frames.
			yield return null;
		}

		isLoaded = true;
	}

	/// <summary>
	/// The templates are hidden here, and each clone is switched on after it is created. EventImg_2
	/// fills slots 0 and 1, EventImg_1 fills slot 2 and EventImg_3 fills slot 3, so EventImgs needs
	/// at least four elements.
	/// </summary>
	private void setEventImg(){

		MapCreator map = MapSceneManager.manager.mapCreator;

		AchieveBoxObj.SetActive (false);
		AchieveIconObj.SetActive (false);

		if (map.EventImg_2 != null) {
			EventImgs [0].sprite = map.EventImg_2;
			EventImgs [1].sprite = map.EventImg_2;

			EventImgs [0].gameObject.SetActive (true);
			EventImgs [1].gameObject.SetActive (true);
		}

		if (map.EventImg_1 != null) {
			EventImgs [2].sprite = map.EventImg_1;

			EventImgs [2].gameObject.SetActive (true);
		}

		if (map.EventImg_3 != null) {
			EventImgs [3].sprite = map.EventImg_3;

			EventImgs [3].gameObject.SetActive (true);
		}

		EventPointAll.text = map.Map.eventPointAll.ToString ();

	} 

	//取得済みした際のエフェクト
	private void setGetImg(Transform obj){

		if (getImgList == null) {
			getImgList = new List<Image> ();
		}

		Transform mask = obj.FindChild ("mask");
		if (mask) {
			mask.gameObject.SetActive (true);
		}

		Transform effect = obj.FindChild ("GetImg");
		if (effect) {
			getImgList.Add(effect.GetComponent<Image> ());
		}
			
		Image point = obj.FindChild ("PointCurrency").GetComponent<Image> ();
		if (point) {
			point.color = new Color (0.6f, 0.6f, 0.6f, 1f);
		}
	}

	//報酬ボックスを開いた際に、取得済みの報酬にエフェクトをかける
	public void StartGetImgAnim(){
		if (getImgList != null && getImgList.Count > 0) {
			StartCoroutine (getImgAnimCo ());
		}
	}

	/// <summary>
	/// After 0.4 s, each queued image starts at 1.5× scale and shrinks to 1 over 2 s, with a 0.2 s
	/// gap between images. After another 0.4 s, all of them pulse between 1 and 1.1 with endless
	/// yoyo loops until getImgInActive kills the tweens.
	/// </summary>
	IEnumerator getImgAnimCo(){

		yield return halfWait;
		yield return halfWait;

		for (int i = 0; i < getImgList.Count; i++) {
			Image img = getImgList [i];
			img.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
			img.gameObject.SetActive (true);
			img.gameObject.transform.DOScale (Vector3.one, 2f).SetEase(Ease.InCubic).SetEase(Ease.OutElastic);

			yield return halfWait;
		}

		yield return halfWait;
		yield return halfWait;

		for (int i = 0; i < getImgList.Count; i++) {
			Image img = getImgList [i];
			img.gameObject.transform.DOScale (new Vector3 (1.1f, 1.1f, 1f), 1f).SetEase(Ease.InQuart).SetLoops(-1, LoopType.Yoyo);

		}

	}

	//取得済み報酬エフェクトを非表示
	public void getImgInActive(){
		if (getImgList == null) {
			return;
		}

		for (int i = 0; i < getImgList.Count; i++) {
			DOTween.Kill(getImgList[i].gameObject.transform);
			getImgList [i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Loads the asset bundle named fileName from the local cache path, takes the sprite asset
	/// fileName + ".png", and unloads the bundle with false so the sprite stays usable. On failure
	/// it shows the loading placeholder instead.
	/// </summary>
	IEnumerator LoadIconSprite(string fileName,Image img){
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + fileName)) {

			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				img.sprite = bundle.LoadAsset<Sprite> (fileName+".png");
				bundle.Unload (false);
			}else{
				Debug.LogError ("AchieveWindow: fail to load: "+fileName);
				img.sprite = Resources.Load<Sprite> ("Sprite/icons_loading");
			}
		}
	}
}
