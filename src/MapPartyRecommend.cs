/*
 * Builds a recommended four-card party for the stage shown by the parent StageWindow and can save
 * it as the selected party. RecommendParty sorts every owned card into one of three lists by how
 * its sub-skill gimmick IDs match the stage. searchRecommendCard then runs finalSelection off the
 * main thread and shows the picked icons. ChangeParty posts the party, and partyListAPIFinish
 * reloads party data and passes the shown icons to MapPartySelect. isTap keeps these steps from
 * overlapping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using LitJson;
using SimpleJSON;
using System;
using multi;

public class MapPartyRecommend : MonoBehaviour {
	public WindowAnimation reccomendWin;
	public Transform recommendCardsParent;
	public Image[] CardObjs;
	public MapPartySelect mapPartyPanel;

	private PartyDataManager party;
	private DataManager.CardDataManager card;
	private MapStage m_info;
	private PartyInfo m_partyInfo;

	/// <summary>
	/// Cards matching a stage gimmick other than the main one.
	/// </summary>
	private List<DataManager.Card> pickUpCard;
	/// <summary>
	/// Cards matching the stage's main gimmick.
	/// </summary>
	private List<DataManager.Card> mainSkillCard;
	/// <summary>
	/// Cards whose first gimmick ID is 0.
	/// </summary>
	private List<DataManager.Card> zeroCard;
	private List<DataManager.Card> selectedCard;
	private List<MemberInfo> memberList;

	private Sprite[] iconSprites = new Sprite[4];

	/// <summary>
	/// Goes up by one on each search, and finalSelection varies its picks by sortNum % 3 and
	/// sortNum % 4.
	/// </summary>
	private int sortNum = 0;
	/// <summary>
	/// Set while a search or post is in progress and cleared in their callbacks, so repeated taps
	/// are ignored.
	/// </summary>
	private bool isTap = false;

	void Awake()
	{
	}

	public void RecommendParty()
	{

		m_info = GetComponentInParent<global::StageWindow> ().m_stageInfo;
		if (m_info == null)
			return;

		party = SceneDataManager.Instance.PartyData;
		card = SceneDataManager.Instance.CardData;

		if (pickUpCard == null)
			pickUpCard = new List<DataManager.Card> ();

		if (memberList == null)
			memberList = new List<MemberInfo> ();

		if (zeroCard == null)
			zeroCard = new List<DataManager.Card> ();

		if (mainSkillCard == null)
			mainSkillCard = new List<DataManager.Card> ();

		if (selectedCard == null)
			selectedCard = new List<DataManager.Card> ();

		// The three lists are rebuilt on each call, while selectedCard and memberList are cleared
		// per search.
		reccomendWin.Init ();
		pickUpCard.Clear ();
		zeroCard.Clear ();
		mainSkillCard.Clear ();

		//ガチャ画面とおんなじ感じでカードを確認
		pickUpAvailableCards () ;
		setUpParty ();
		// Reset so that the first search runs with sortNum 1.
		sortNum = 0;
		searchRecommendCard ();
	}

	public void SetWindow_InActive()
	{
		reccomendWin.WindowCloseAnimation();
		Resources.UnloadUnusedAssets ();
	}

	//画面下のボタンのみで使うようにしたかったけど、スキル確認のほうで使いたいからこっちで
	public void ReRecommend()
	{
		if (isTap)
			return;

		isTap = true;
		Resources.UnloadUnusedAssets ();
		searchRecommendCard ();
	}

	private void searchRecommendCard()
	{
		sortNum++;

		memberList.Clear ();
		selectedCard.Clear ();

		// finalSelection runs on a worker thread, and the results are read only in the main-thread
		// subscription below.
		IObservable<Unit> observable = Observable.Start (() => {
			finalSelection ();
		});

		observable
			.ObserveOnMainThread ()
			.Subscribe (_ => {

				MemberInfo[] memberInfos = new MemberInfo[4];

				for (int i = 0; i < 4; i++)
				{
					// Reads four entries, so finalSelection must have filled at least four.
					memberInfos[i] = memberList[i];

					var cardImg = CardObjs[i];
					AssetBundleRx.LoadBundleSprite(selectedCard[i].SystemName+"_icons",  sprite => {cardImg.sprite = sprite;},
						()=>{cardImg.sprite = Resources.Load<Sprite>("Sprite/icons_loading");},true);
				}

				// The party number passed to PartyInfo is one-based.
				m_partyInfo = new PartyInfo (party.SelectedParty+1, memberInfos);

				//protectionのため
				reccomendWin.WindowOpenAnimation();
				isTap = false;

			},ex=>{
				isTap = false;
			})
			.AddTo(this);
	}

	public void ChangeParty()
	{
		if (isTap)
			return;
		isTap = true;

		// The local party list is updated before the post, and the server reply then reloads it
		// through party.Init.
		party.PartyInfo[party.SelectedParty] = m_partyInfo;

		APIParty apiParty = new APIParty ();
		apiParty.party = party.PartyInfo;

		WWWForm form = new WWWForm ();
		form.AddField ("uid", SceneDataManager.Instance.PlayerData.Uid);
		form.AddField ("params", JsonMapper.ToJson(apiParty));

		StartCoroutine (NetworkManager.Post (partyListAPIFinish, form, "partyAPI", 0));
	}

	void partyListAPIFinish(JSONNode  data){

		// If the check fails, the window stays open and the user can try again.
		if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, nowScene:SceneState.PartySelect)) {
			isTap = false;
			return;
		}

		party.Init (data ["party"]);

		// Copies the icons already loaded here, so MapPartySelect does not have to load them
		// again.
		for (int i = 0; i < 4; i++) {
			iconSprites [i] = CardObjs [i].sprite;
		}

		//MapPartySelectのPartyDataのみ先にセットする
		mapPartyPanel.ChangeRecommendPartyIcons (iconSprites);

		SetWindow_InActive();
		isTap = false;
	}

	public void SkillCheck()
	{
		MapSceneManager.manager.OpenSkillCheckWin (m_partyInfo);
	}

	//ガチャ画面とおんなじ感じでカードを確認してgimmickIDで仕分ける
	private void pickUpAvailableCards()
	{
		List<DataManager.Card> availableCards = card.GetCardAll ();
		for (int i = 0; i < availableCards.Count; i++) {
			// Gimmick 0 cards never go through idChoice.
			if(availableCards[i].SubSkill.gimmickID[0] == 0)
			{
				zeroCard.Add (availableCards [i]);
				continue;
			}

			idChoice (availableCards [i]);
		}
		Debug.Log ("<color=\"red\">メインカード" + mainSkillCard.Count + "</color>");
		Debug.Log ("<color=\"red\">一応有効カード" + pickUpCard.Count + "</color>");
		Debug.Log ("<color=\"red\">ゼロカード" + zeroCard.Count +"</color>");
	}

	private void idChoice(DataManager.Card card)
	{
		try{
			// The first match between the card's IDs, taken in order, and the stage's
			// comma-separated list decides the bucket, so each card is added once at most. Cards
			// with no match, or whose parse fails, go into no list.
			string[] gimmickId = m_info.stage_gimic_id.Split (",".ToCharArray());
			int[] subGimmickId = card.SubSkill.gimmickID;

			for(int i = 0; i < subGimmickId.Length; i++)
			{
				for(int j = 0; j < gimmickId.Length; j++)
				{
					int id = int.Parse(gimmickId[j]);
					if (subGimmickId[i] == id)
					{
						if(checkMain(id))
						{
							mainSkillCard.Add(card);
						}
						else
						{
							pickUpCard.Add(card);
						}
						return;
					}
				}
			}

		}catch{
		}
	}

	private bool checkMain(int id)
	{
		int mi = m_info.main_gimic_id;
		if (id == mi)
			return true;
		else
			return false;
	}

	private void setUpParty()
	{
		pickUpCard.Sort (cardSort);
		mainSkillCard.Sort (cardSort);
		zeroCard.Sort (cardSort);
	}

	/// <summary>
	/// Sorts in descending order. At the same rarity the higher level comes first. Otherwise rarity
	/// decides, unless the level gap is larger than 25 per rarity step. Example: A is rarity 3 at
	/// level 80 and B is rarity 4 at level 20. The gap of 60 is more than 25, so the result is -60
	/// and A sorts first.
	/// </summary>
	private int cardSort(DataManager.Card A, DataManager.Card B)
	{

		if (B.Rarity == A.Rarity) {
			return B.Level - A.Level;
		}

		if (Mathf.Abs (B.Level - A.Level) > 25 * Mathf.Abs (B.Rarity - A.Rarity)) {
			return B.Level - A.Level;
		} else {
			return B.Rarity - A.Rarity;
		}
	}


	private void finalSelection()
	{
		int selectNum = 4;
		int mainId = m_info.main_gimic_id;

		var r = new System.Random();

		//-ランダム選択-----------------------//
		int mainCount = mainSkillCard.Count <= 2 || sortNum % 3 != 0 ? 1:r.Next(1,3);
		int i;
		for(i=0; i<mainSkillCard.Count;i++)
		{
			// Picks are drawn at random from the top five of the sorted list, and a repeated card
			// is drawn again by undoing the loop step.
			int rd1 = r.Next(0,mainSkillCard.Count <= 5 ? mainSkillCard.Count : 5);

			if (selectedCard.Contains(mainSkillCard[rd1]))
			{
				i--;
				continue;
			}

			selectedCard.Add(mainSkillCard[rd1]);
			Debug.Log("choice");
			if (selectedCard.Count == mainCount)
				break;
		}

 		int jcount = 0;
		// Matching cards fill up to three slots at most, which leaves room for a gimmick-0 card.
		// Draws that repeat a card or share any gimmick with the picked cards are rejected, and
		// more than five rejections in total end this step.
		if(selectedCard.Count<3)
		{
			int j;
			for (j = 0; j < pickUpCard.Count; j++)
			{
				int rd1 = r.Next(0,pickUpCard.Count <=5 ? pickUpCard.Count : 5);

				if (selectedCard.Contains(pickUpCard[rd1]) || isDuplicateGimmick(pickUpCard[rd1].SubSkill.gimmickID))
				{
					jcount++;
					if(jcount > 5)
					{
						Debug.Log("Break");
						break;
					}
					j--;
					continue;
				}

				selectedCard.Add(pickUpCard[rd1]);
				if (selectedCard.Count == 3)
					break;
			}
		}

		int k;
		for(k = 0; k<zeroCard.Count; k++)
		{
			// Draws from the top ten gimmick-0 cards.
			int rd1 = r.Next(0,zeroCard.Count <= 10 ? zeroCard.Count : 10);

			if (selectedCard.Contains(zeroCard[rd1]))
			{
				k--;
				continue;
			}

			selectedCard.Add(zeroCard[rd1]);
			if (selectedCard.Count == selectNum)
				break;
		}

		// When matching and gimmick-0 cards run short, the rest come from the remaining sorted
		// cards, then from all the other owned cards.
		List<DataManager.Card> restCards = new List<DataManager.Card>(mainSkillCard);
		restCards.AddRange(pickUpCard);
		restCards.AddRange(zeroCard);
		List<DataManager.Card> otherCards = card.GetCardAll();
		otherCards.Sort(cardSort);
		restCards.AddRange(otherCards);
		// Goes through in order and skips cards already picked, stopping at four cards or at the
		// end of the list.
		for (int q = 0; q < restCards.Count && selectedCard.Count < selectNum; q++)
		{
			if (!selectedCard.Contains(restCards[q]))
				selectedCard.Add(restCards[q]);
		}

		// When sortNum is a multiple of 4, the picks keep their draw order, so the first member
		// comes out differently.
		if (sortNum % 4 != 0) {
			Debug.Log ("<color=\"blue\">Sorted</color>");
			selectedCard.Sort (cardSort);
		}

		for(int m = 0; m<Math.Min(selectNum, selectedCard.Count); m++)
		{
			// Only the first member gets 1 as its second argument.
			memberList.Add(new MemberInfo (selectedCard[m].Id, m == 0 ? (byte)1 : (byte)0));
		}

		for (int z = 0; z<selectedCard.Count; z++) {
			Debug.Log ("<color=\"yellow\">Selected: " + selectedCard [z].SubSkill.gimmickID[0] + "</color>");
		}
	}


	/// <summary>
	/// True when any ID in id appears in any selected card's gimmick list.
	/// </summary>
	private bool isDuplicateGimmick(int[] id)
	{
		for(int i = 0; i < selectedCard.Count ; i++)
		{
			int[] target = selectedCard[i].SubSkill.gimmickID;
			for(int n = 0; n < target.Length; n ++)
			{
				for(int m = 0; m < id.Length;m++)
				{
					if(id[m] == target[n])
					{
						return true;
					}
				}
			}
		}
		return false;
	}


	//icon----//
	private IEnumerator loadIconSprite(string iconName, Image img){
		using (WWW www = new WWW ("file://" + SceneDataManager.Instance.GameData.CachePath + iconName + "_icons")) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				//各アイテムのSpriteを取得
				img.sprite = bundle.LoadAsset<Sprite> (string.Format("{0}.png", iconName+"_icons"));
				bundle.Unload (false);
			} else {
				UnityEngine.Debug.LogError ("MapCreator: ");
				print ("Fail to Load: " + iconName+"_icons");
			}
		}
	}


	//////send API///

	private class APIParty
	{
		/// <summary>
		/// Replaced by party.PartyInfo before it is serialized to JSON.
		/// </summary>
		public PartyInfo[] party = new PartyInfo[3];
	}
}
