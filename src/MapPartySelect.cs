/*
 * Shows three party panels as a carousel. The centre panel follows the drag and its neighbours
 * stay 500 units to each side. A release past the threshold moves the selection one step around
 * the ring, and a shorter one snaps the panels back. LoadMapPartyData fills each panel with icons
 * and event markers, then calls Init to place the panels and start the long-press timer.
 * CheckGimmickAvailable marks members that match none of the stage's gimmicks.
 * ChangeRecommendPartyIcons shows a recommended party on the selected panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using multi;

public class MapPartySelect : MonoBehaviour
{
	public SkillWarningWin warningWin;
	public Sprite[] TeamNumImg;
	public GameObject teamnumObj;
	public RectTransform[] PartyObj = new RectTransform[3];

	/// <summary>
	/// Index from 0 to 2, copied into PartyData each time a swipe changes it.
	/// </summary>
	[System.NonSerialized]
	public int SelectedParty;
	public StageWindow stageWin;

	/// <summary>
	/// Drag distance in world x that a release must pass to change party.
	/// </summary>
	private float ChangeThreshold = 50.0f;
	private int _partynum = 3;

	private Vector2 centerPos = new Vector2(0,0);
	private Vector2 rightPos = new Vector2(500,0);
	private Vector2 leftPos = new Vector2(-500,0);

	private bool canSwipe = false;
	private bool judgeStart = false;
	private Vector2 pretapPoint = new Vector2();

	private bool tapStart = false;
	/// <summary>
	/// -50000 means no tap point has been recorded yet.
	/// </summary>
	private float tapPoint = -50000.0f;
	private float differ = 0.0f;
	private float tapTime= 0.0f;

	/// <summary>
	/// Each call adds the Update subscriptions below once more.
	/// </summary>
	void Init()
	{

		SelectedParty = SceneDataManager.Instance.PartyData.SelectedParty;

		PartyObj [SelectedParty].anchoredPosition = Vector2.zero;
		PartyObj [get_leftPartyNum (SelectedParty)].anchoredPosition = leftPos;
		PartyObj [get_rightPartyNum (SelectedParty)].anchoredPosition = rightPos;

		setTeamNumImg ();

		// Returns at once unless canSwipe is already true, and it is set only on the next line.
		SwipeFinish ();
		canSwipe = true;

		//--push時間でウィンド表示
		this.UpdateAsObservable ()
			.Where(_ => tapStart)
			.Subscribe(_ => {
				// tapTime builds up while tapStart is set and is reset to zero when it is not.
				tapTime += Time.deltaTime;
			}).AddTo(this);

		this.UpdateAsObservable ()
			.Where(_ => !tapStart)
			.Subscribe(_ => {
				tapTime = 0.0f;
			}).AddTo(this);

		this.UpdateAsObservable ()
			.Select (t => tapTime)
			.Where (t => t > 0.75f).Take (1).Subscribe (t => {

				stageWin.PuzzleButton.GetComponent<ButtonAnimation>().enabled = false;
				tapStart = false;
				tapTime = 0.0f;
				GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.descide);

				SceneLoadManager.Instance.LoadNextScene(SceneState.PartySelect);
				//パーティ編成画面へ
			});
	}

	public void SwipeStart()
	{
		//左右どちらにスワイプしたか判定を作る
		tapStart = true;

		Vector3 worldX = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		tapPoint = worldX.x;
		stageWin.PuzzleButton.GetComponent<ButtonAnimation> ().enabled = false;
	}

	public void SwipeFinish()
	{
		if (!canSwipe)
			return;

		canSwipe = false;


		// A positive differ is a drag to the right, which brings the left neighbour to the centre.
		// Example: differ 70 changes party, while differ 30 snaps back.
		if (Mathf.Abs (differ) > ChangeThreshold) {
			if(differ > 0) {
				rightSwipeChanger();
			} else {
				leftSwipeChanger();
			}
			GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.slide);

		} else {

			PartyObj [get_leftPartyNum (SelectedParty)].DOAnchorPos (leftPos, 0.4f);
			PartyObj [get_rightPartyNum (SelectedParty)].DOAnchorPos (rightPos, 0.4f);
			PartyObj [SelectedParty].DOAnchorPos (centerPos, 0.4f).OnComplete (() => moveFinished ());
		}

		// Reset to the sentinel so the next drag starts a new measurement.
		tapPoint = -50000.0f;
		differ = 0.0f;	
		stageWin.PuzzleButton.GetComponent<ButtonAnimation> ().enabled = true;
	}

	public void OnDrug()
	{
		if (!canSwipe)
			return;

		// With no tap recorded, the drag is measured from x = 0.
		if (tapPoint == -50000.0f)
			tapPoint = 0.0f;

		Vector3 worldX = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		differ = worldX.x - tapPoint;

		// Past 100 units the swipe ends at once. canSwipe then stays false until moveFinished runs
		// after the tween, so later drag events are ignored.
		if (Mathf.Abs (differ) > 100) {
			SwipeFinish ();
			return;
		}

		PartyObj [SelectedParty].transform.localPosition = new Vector3 (differ, 0, 0);

		// Neighbours are placed from the centre panel's anchored x, keeping the 500-unit spacing.
		float fixingpos = PartyObj [SelectedParty].anchoredPosition.x;
		PartyObj [get_leftPartyNum (SelectedParty)].anchoredPosition = new Vector2 (fixingpos - 500, 0);
		PartyObj [get_rightPartyNum (SelectedParty)].anchoredPosition = new Vector2 (fixingpos + 500, 0);
		if (Mathf.Abs (differ) > 10.0f)
			tapStart = false;
	}

	/// <summary>
	/// A coroutine that checks one member per frame. For each of the three panels, children are
	/// matched to members in child order, and a Leader child keeps its image on a nested Leader
	/// object. A member is fine if its first gimmick ID is 0 or any ID is in the stage list.
	/// Otherwise its warning frame and icon are shown and its sprite goes to the warning list. The
	/// puzzle button is enabled again at the end.
	/// </summary>
	public IEnumerator CheckGimmickAvailable(PartyInfo[] partyinfo, DataManager.CardDataManager cardmngr ,MapStage info)
	{
	    warningWin.cardLists.InitList();

		string[] gimmickID = info.stage_gimic_id.Split (",".ToCharArray ());

		for (int i = 0; i < 3; i++) {
			int frame_Num = 0;
			foreach (Transform child in PartyObj[i].transform)
			{
				Sprite img=null;
				GameObject frame=null;
				GameObject waningIcon=null;
				if (child.name == "Leader") {
					img = child.FindChild ("Leader").GetComponent<Image> ().sprite;
					frame = child.FindChild ("Leader/frame/warningFrame").gameObject;
					waningIcon = child.FindChild ("Leader/icon/warning").gameObject;
				} else {
					img = child.GetComponent<Image> ().sprite;
					frame = child.FindChild ("frame/warningFrame").gameObject;
					waningIcon = child.FindChild ("icon/warning").gameObject;
				}

				DataManager.SubSkill subskill = cardmngr.GetCard (partyinfo [i].member [frame_Num].uuid).SubSkill;
				bool isAvailable = false;

				// Cards without gimmick data keep their previous warning state.
				if (subskill.gimmickID == null) {
					frame_Num++;
					continue;
				}
				//0のカードは特殊
				if (subskill.gimmickID[0] == 0) {
					isAvailable = true;
				} else {
					try{
						for (int k = 0; k < gimmickID.Length; k++) {
							for (int l = 0; l < subskill.gimmickID.Length; l++) {
								if (int.Parse (gimmickID [k]) == subskill.gimmickID [l]) {
									isAvailable = true;
									break;
								}
							}
						}
					}catch (System.Exception ex){
						Debug.LogError ("MapPartySelect : fail to Parse gimmickID");
						warningWin.cardLists.AddWarningCardSprite (i, img);
						frame.SetActive (true);
					}
				}

				frame.SetActive (!isAvailable);
				waningIcon.SetActive (!isAvailable);

				if(!isAvailable){
					warningWin.cardLists.AddWarningCardSprite(i,img);
				}
					
				frame_Num++;
				yield return null;
			}
		}
		stageWin.PuzzleButton.GetComponent<ButtonAnimation> ().enabled = true;
	}

	private void moveFinished()
	{
		canSwipe = true;
		tapStart = false;
	}

	/// <summary>
	/// The right neighbour slides to the centre and the current panel slides left. The old left
	/// panel jumps to the right slot, so the ring of three stays in place.
	/// </summary>
	private void leftSwipeChanger()
	{
		PartyObj [get_leftPartyNum (SelectedParty)].anchoredPosition = rightPos;
		PartyObj [get_rightPartyNum (SelectedParty)].DOAnchorPos (centerPos, 0.4f).OnComplete(()=>moveFinished () );
		PartyObj [SelectedParty].DOAnchorPos (leftPos, 0.4f);

		// Example: from party 2 the right neighbour wraps to 0.
		SelectedParty = get_rightPartyNum (SelectedParty);

		setTeamNumImg ();
		SceneDataManager.Instance.PartyData.SelectedParty = SelectedParty;
	}

	private void rightSwipeChanger()
	{
		PartyObj [get_rightPartyNum (SelectedParty)].anchoredPosition = leftPos;
		PartyObj [get_leftPartyNum (SelectedParty)].DOAnchorPos (centerPos, 0.4f).OnComplete(()=>moveFinished ());
		PartyObj [SelectedParty].DOAnchorPos (rightPos, 0.4f);

		SelectedParty = get_leftPartyNum (SelectedParty);

		setTeamNumImg ();
		SceneDataManager.Instance.PartyData.SelectedParty = SelectedParty;
	}

	private void setTeamNumImg()
	{
		teamnumObj.GetComponent<Image> ().sprite = TeamNumImg [SelectedParty];
	}

	private int get_rightPartyNum(int num )
	{
		// 2 wraps to 0.
		if (num + 1 >= _partynum)
			return 0;

		return num+1;
	}

	private int get_leftPartyNum(int num)
	{
		// 0 wraps to 2.
		if (num - 1 < 0)
			return _partynum - 1;

		return num - 1;
	}

	public void OpenSkillCheck()
	{
		MapSceneManager.manager.OpenSkillCheckWin ();
	}

	/// <summary>
	/// Gives the selected panel's children the sprites in member order and hides their warnings.
	/// Event markers are recomputed from the stored party on event maps. iconSprites needs one
	/// entry per child.
	/// </summary>
	public void ChangeRecommendPartyIcons(Sprite[] iconSprites)
	{
		int memberID =0;
		PartyInfo selectedPartyData = SceneDataManager.Instance.PartyData.PartyInfo [SelectedParty];
		foreach (Transform child in PartyObj[SelectedParty].transform) {
			if (child.name == "Leader") {
				child.FindChild("Leader").GetComponent<Image> ().sprite = iconSprites[memberID];
				child.FindChild ("Leader/frame/warningFrame").gameObject.SetActive (false);
				child.FindChild ("Leader/icon/warning").gameObject.SetActive (false);
			} else {
				child.GetComponent<Image> ().sprite = iconSprites[memberID];
				child.FindChild ("frame/warningFrame").gameObject.SetActive (false);
				child.FindChild ("icon/warning").gameObject.SetActive (false);
			}

			if (MapSceneManager.manager.mapCreator.Map.IsEventMap) {
				int eventSkillID = MapSceneManager.manager.mapCreator.Map.eventList.id;
				int cardEventSkillID = SceneDataManager.Instance.CardData.GetCard (selectedPartyData.member [memberID].uuid).EventSkill_ID;
				bool isSkillEvent = eventSkillID == cardEventSkillID;

				if (child.name == "Leader") {
					child.FindChild ("Leader/frame/eventskillFrame").gameObject.SetActive (isSkillEvent);
					child.FindChild ("Leader/icon/pointup").gameObject.SetActive (isSkillEvent);
				} else {
					child.FindChild ("frame/eventskillFrame").gameObject.SetActive (isSkillEvent);
					child.FindChild ("icon/pointup").gameObject.SetActive (isSkillEvent);
				}
			}

			memberID++;
			}

		// That party's warning entries are cleared, since the new members are not checked here.
		warningWin.cardLists.ClearPartyList (SelectedParty);
	}

	public void LoadMapPartyData()
	{
		PartyDataManager partyDataObj = SceneDataManager.Instance.PartyData;
		DataManager.CardDataManager cardDataObj = SceneDataManager.Instance.CardData;

		// Each panel's children are read in member order, so framed is the member index.
		for (int i=0; i < partyDataObj.PartyInfo.Length; i++) { //３パーティ分
			int framed = 0;
			foreach (Transform child in PartyObj[i].transform) {
				Image img;
				string iconName = cardDataObj.GetSystemName (partyDataObj.PartyInfo[i].member[framed].uuid) + "_icons";

				if (child.name == "Leader") {
					img = child.FindChild ("Leader").GetComponent<Image> ();
				} else {
					img = child.GetComponent<Image> ();
				}

				// The failure callback shows the loading placeholder sprite.
				AssetBundleRx.LoadBundleSprite(iconName,  sprite => {img.sprite = sprite;},
					()=>{img.sprite = Resources.Load<Sprite>("Sprite/icons_loading");},true);

				if (MapSceneManager.manager.mapCreator.Map.IsEventMap &&  MapSceneManager.manager.mapCreator.Map.eventList != null ) {
					int eventSkillID = MapSceneManager.manager.mapCreator.Map.eventList.id;
					int cardEventSkillID = cardDataObj.GetCard (partyDataObj.PartyInfo[i].member[framed].uuid).EventSkill_ID;
					bool isSkillEvent = eventSkillID == cardEventSkillID;

					if (child.name == "Leader") {
						child.FindChild ("Leader/frame/eventskillFrame").gameObject.SetActive (isSkillEvent);
						child.FindChild ("Leader/icon/pointup").gameObject.SetActive (isSkillEvent);
					} else {
						child.FindChild ("frame/eventskillFrame").gameObject.SetActive (isSkillEvent);
						child.FindChild ("icon/pointup").gameObject.SetActive (isSkillEvent);
					}
				}

				framed++;

			}
		}
		// Init runs after the icons are requested, so it places the filled panels.
		Init ();
	}

	/// <summary>
	/// After this, the swipe and check methods find these references null.
	/// </summary>
	public void UnLoadMPartyData(){
		warningWin = null;
		TeamNumImg = null;
		teamnumObj = null;
		PartyObj = null;
		stageWin = null;
	}

	/// <summary>
	/// Lets UI events start or stop the long-press timer.
	/// </summary>
	public void TapStartFlag(bool flag)
	{
		tapStart = flag;
	}

}
