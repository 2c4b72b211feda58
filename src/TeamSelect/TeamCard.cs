/*
 * Team slot card that tells a tap from a long press. Init loads the card from TeamListAPIManager,
 * sets its icons and level, and registers pointer down, up and click listeners. Pointer down
 * darkens the image and starts a timer that Update advances. Holding past 0.5 s opens the detail
 * screen; a click without a long press opens the member screen for this slot. TeamScreen.onSwipe
 * cancels both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using torretroLib;

namespace TeamSelect
{
	public class TeamCard : Card
	{
		private EventTrigger trigger;

		[SerializeField]
		private int memberID;

		private bool tapStart;

		private float tapTime;

		private bool clicked;

		private int counter;

		private bool isDetail;

		private int hold = 15;

		private Color defaultcolor = new Color (1, 1, 1, 1);

		public int MemberID {
			get { return memberID; }
		}

		protected override void Awake ()
		{
			base.Awake ();
			trigger = GetComponent<EventTrigger> ();
		}

		public override Card Init (int id, bool setResouce = true)
		{
			api.PartyListAPI.CardList card = SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card (id);
			setCardInfo (card, setResouce);

			// Entries are added, never removed, here, so each extra Init call makes every handler
			// run once more per event.
			if (trigger) {
				EventTrigger.Entry entry = new EventTrigger.Entry ();
				entry.eventID = EventTriggerType.PointerUp;
				entry.callback.AddListener ((_) => ForPointerUp ());
				trigger.triggers.Add (entry);

				EventTrigger.Entry entry2 = new EventTrigger.Entry ();
				entry2.eventID = EventTriggerType.PointerDown;
				entry2.callback.AddListener ((_) => ForPointerDown ());
				trigger.triggers.Add (entry2);

				EventTrigger.Entry entry3 = new EventTrigger.Entry ();
				entry3.eventID = EventTriggerType.PointerClick;

				entry3.callback.AddListener ((_) => ForPointerClick ());
				trigger.triggers.Add (entry3);
			}
			return this;
		}

		private void setCardInfo (api.PartyListAPI.CardList card, bool setResource = true)
		{
			charaID = card.characterId;
			cardID = card.id;
			kizunalevel = card.level;
			name = card.systemName;
			StartCoroutine (GetImageWWW (string.Format ("{0}_iconl", card.systemName)));

			StartCoroutine (uiImage [0].Init ().GetImageWWW (string.Format ("{0}_iconl_name", card.systemName)));
			level.text = card.level.ToString ();
		}

		public override void Delete ()
		{
			Permeation (true);
			base.Delete ();
			image.sprite = loadImg;
			Permeation (false);
		}

		public void ForPointerDown ()
		{
			// Clears a previous long press so this press can be handled as a tap again.
			isDetail = false;
			tapStart = true;
			tapTime = 0f;
			counter++;
			image.color = dark;
			clicked = true;
		}

		public void ForPointerUp ()
		{
			tapStart = false;
			tapTime = 0f;
			// After a long press, up and click do nothing, leaving the detail transition alone.
			if (isDetail) {
				return;
			}
			image.color = defaultcolor;
			if (counter >= hold) {
				if (!TeamScreen.onSwipe) {
					image.color = defaultcolor;
				}
			}
			counter = 0;
		}

		public void ForPointerClick ()
		{
			tapStart = false;
			tapTime = 0f;
			if (isDetail) {
				return;
			}
			if (!TeamScreen.onSwipe) {
				// A long press clears clicked, so a click that follows cannot also open the member
				// screen.
				if (clicked) {
					Debug.Log ("クリック");
					image.color = defaultcolor;
					clicked = false;
					// The member screen opens with this card, and TeamScreen is told which slot is
					// being replaced.
					SingletonMonoBehaviour<ScreenManager>.Instance.ChangeMemberScreen (CardID);
					TeamScreen.Instance.SelectMemberID (memberID);
				}
			}
			counter = 0;
		}

		// Update is called once per frame
		private void Update ()
		{
			// Cards without an EventTrigger never get tap handling, so the long-press timer is
			// skipped.
			if (trigger == null) {
				return;
			}
			if (tapStart) {
				tapTime += Time.deltaTime;
				// A swipe during the hold cancels the long press.
				if (TeamScreen.onSwipe) {
					tapStart = false;
					tapTime = 0f;
					return;
				}
				// At 60 frames per second the hold fires on about the 31st frame.
				if (tapTime > 0.5f) {
					Debug.Log ("長押し");
					image.color = defaultcolor;
					clicked = false;
					tapStart = false;
					isDetail = true;
					tapTime = 0f;
					Debug.Log ("長押しID : " + CardID);
					TeamScreen.Instance.SelectMember ();
					// ChangeDetail gets team_formation and preTeamSelect true, so ScreenManager
					// records that the detail screen was reached from team formation.
					SingletonMonoBehaviour<ScreenManager>.Instance.ChangeDetail (ScreenManager.Type.team_formation, CardID, true);
				}
			}
		}
	}
}
