/*
 * Shows the event-ranking reward window. BonusWindow_Active sends the ranking request, guarded by
 * isTap. The response fills the player's rank and opens the window with the close button disabled.
 * A coroutine then removes old boxes and builds one box per rank range with its reward icons, and
 * only after that enables closing and clears isTap again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using multi;

public class BounsWindow : MonoBehaviour {

	RankingInfo _bonus;
	public WindowAnimation win;

	//ランキング報酬ウィンドウ
	public GameObject BonusBoxObj;
	public GameObject IconObj;
	public Transform BoxParentTrans;
	public ButtonAnimation CloseButton;

	public Text MyRankText;

	/// <summary>
	/// Stays true from the request until the boxes are built, or until the error check fails, so
	/// repeated taps send no extra requests.
	/// </summary>
	public bool isTap;

	private void Init(){
		BonusBoxObj.SetActive (false);
		IconObj.SetActive (false);

		isTap = false;
	}

	//ボーナスウィンドウを開く
	public void BonusWindow_Active(int eventID){
		//連打防止
		if (isTap) {
			return;
		}

		isTap = true;

		Init ();

		StartCoroutine (NetworkManager.Post (bonusWindowLoadFinish, MapUtil.RankingAPIForm(eventID),"eventRankingAPI"));

	}

	private void bonusWindowLoadFinish(SimpleJSON.JSONNode data){

		if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.Map,string.Empty,"eventRanking")) {
			isTap = false;
			return;
		}

		RankingInfo info = new RankingInfo ();
		info.Init (data);

		// Falls back to "- " when no entry has isMy 1. If several entries match, the last one
		// wins.
		string rank = "- ";
		for (int i = 0; i < info.MyRank.Length; i++) {
			if (info.MyRank [i].isMy == 1) {
				rank = info.MyRank [i].Rank.ToString ();
			}
		}

		MyRankText.text = rank;

		CloseButton.enabled = false;

		win.Init();
		win.WindowOpenAnimation();

		if (info == null) {
			return;
		}

		StartCoroutine(setBonusElementObj(info.Bonusdata));

	}

	public void BonusWindow_InActive(){
		win.WindowCloseAnimation();
	}

	IEnumerator setBonusElementObj(RankingInfo.bonus[] bonus){

		//生成しかけのオブジェクトを格納
		GameObject PreObj = null;

		//報酬圏内番号比較用
		int preRankFrom = 0;
		int preRankTo = 0;

		DeleteAll();

		for(int i = 0;i<bonus.Length;i++) {
			int achieveFrom = bonus[i].RankFrom;
			int achieveTo = bonus[i].RankTo;

			//達成報酬ボックス
			if (achieveFrom != preRankFrom) {
				GameObject boxObj = Instantiate (BonusBoxObj);
				boxObj.SetActive (true);
				boxObj.transform.SetParent (BoxParentTrans, false);

				// RankTo 0 means an open range, shown as "11〜". Equal bounds show one number, "3".
				// Anything else shows both bounds, "4〜10".
				if (achieveTo == 0) {
					boxObj.transform.FindChild ("RankingNum").GetComponent<Text> ().text = achieveFrom.ToString () + "〜";
				} else if (achieveTo == achieveFrom) {
					boxObj.transform.FindChild ("RankingNum").GetComponent<Text> ().text = achieveTo.ToString ();
				} else {
					boxObj.transform.FindChild ("RankingNum").GetComponent<Text> ().text = achieveFrom.ToString () + "〜" + achieveTo.ToString();
				}

				PreObj = boxObj;
				preRankFrom = achieveFrom;
				preRankTo = achieveTo;
			}

			//報酬アイコン
			GameObject iconObj = Instantiate (IconObj);
			iconObj.SetActive (true);
			iconObj.transform.SetParent (PreObj.transform.FindChild ("Cards"), false);
			iconObj.transform.FindChild ("Name").GetComponent<Text> ().text = bonus [i].BonusName;
			//アイコン判別
			Image img = iconObj.GetComponent<Image> ();

			switch (bonus [i].BonusType) {

			// Type 1 loads the bundle CardIconName + "_icons". Every other type shows a count,
			// with the evidence icon for type 2 and the crystal icon for all the rest.
			case 1:
				yield return StartCoroutine (LoadIconSprite (bonus [i].CardIconName+"_icons",img));
				break;
			default:
				string iconpath = bonus [i].BonusType == 2 ? "Sprite/cardIcon/eviIcon" : "Sprite/cardIcon/crystalIcon";
				img.sprite = Resources.Load<Sprite> (iconpath);
				Text achieveNumText = iconObj.transform.FindChild ("EventPointCount").GetComponent<Text> ();
				achieveNumText.text = bonus [i].BonusCount.ToString ();
				achieveNumText.gameObject.SetActive (true);
				break;

			}
		}

		yield return new WaitForSeconds (0.05f);
		CloseButton.enabled = true;
		isTap = false;
	}

	/// <summary>
	/// Keeps only the child whose name equals the template's. Instantiated clones carry Unity's
	/// "(Clone)" suffix, so they are destroyed.
	/// </summary>
	private void DeleteAll(){
		foreach (Transform trans in BoxParentTrans) {
			if (trans.name != BonusBoxObj.name) {
				Destroy (trans.gameObject);
			}
		}
	}

	/// <summary>
	/// On failure the sprite is left unchanged and only a log line is written.
	/// </summary>
	IEnumerator LoadIconSprite(string fileName,Image img){
		using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + fileName)) {

			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				img.sprite = bundle.LoadAsset<Sprite> (fileName + ".png");
				bundle.Unload (false);
			} else {
				Debug.LogError ("AchieveWindow: ");
				print ("Fail to Load: "+fileName);
			}
		}
	}

}
