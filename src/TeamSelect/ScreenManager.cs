/*
 * Singleton that switches between the controllers in the serialized `screen` array by fading one
 * out and another in. The code pairs index 0 with team formation, 1 with member and 2 with detail.
 * Index 3 is the screen shown by ChangeBackgroundScreen. curState and preTeamSelect record how the
 * detail screen was reached, so BackDetail can return to the right screen.
 */
using UnityEngine;
using torretroLib;

namespace TeamSelect
{
	public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
	{
		public Type curType;

		public enum Type
		{
			team_formation,
			member,
			detail,
			background
		}

		private MemberScreenState curState;

		public MemberScreenState CurState {
			set { curState = value; }
			get { return curState; }
		}

		public enum MemberScreenState
		{
			homeCharaSet,
			cardAll,
			cardSelect,
			favorite,
			normal = homeCharaSet
		}

		[SerializeField]
		private TeamSelectScreenController[] screen;

		private void Awake ()
		{
			// Only the component is destroyed on duplicates, so the extra GameObject survives
			// while Instance stays unique.
			if (this != Instance) {
				Destroy (this);
				return;
			}
		}

		public void Init ()
		{
			for (int i = 0; i < screen.Length; i++) {
				screen [i].Init ();
			}
		}

		//詳細画面を捨てて戻る
		public void BackDetail ()
		{
			Debug.Log ("BackDetail_curState : " + curState);
			// Routes back to member (1) for cardSelect, and for cardAll unless the detail was
			// opened with preTeamSelect. Every other state goes back to team formation (0).
			if (curState == MemberScreenState.cardAll) {
				if (preTeamSelect) {
					screen [2].FadeOut ();
					screen [0].FadeIn ();
				} else {
					screen [2].FadeOut ();
					screen [1].FadeIn ();
				}
			} else if (curState == MemberScreenState.cardSelect) {
				screen [2].FadeOut ();
				screen [1].FadeIn ();
			} else {
				screen [2].FadeOut ();
				screen [0].FadeIn ();
			}
		}

		//詳細画面からメンバー編成画面に戻る
		public void ReturnDetail_Team ()
		{
			screen [2].FadeOut ();
			screen [0].FadeIn ();
		}

		public void ChangeHomeCharaSet ()
		{
			screen [0].FadeOut ();
			screen [1].FadeIn ();
		}
		//メンバー枠からメンバー編成画面に戻る
		public void ReturnMember_Team ()
		{
			screen [1].FadeOut ();
			screen [0].FadeIn ();
			curType = Type.team_formation;
		}

		public void ChangeMember (MemberScreenState state)
		{
			curState = state;
			screen [0].FadeOut ();
			screen [1].FadeIn ();
		}

		public void ChangeHomeCharaSet (MemberScreenState state)
		{
			// The argument is not used: the state becomes homeCharaSet and no screen changes.
			curState = MemberScreenState.homeCharaSet;
		}

		//メンバー編成、お気に入り詳細から詳細画面に移動
		public void ChangeDetail (Type type, int charaID, bool preTeamSelect = false)
		{
			// Stored so a later BackDetail from cardAll knows to return to team formation.
			this.preTeamSelect = preTeamSelect;
			if (type == Type.team_formation) {
				Debug.Log ("ChangeDetail_curState : " + curState);
				curType = Type.team_formation;
				screen [0].FadeOut ();
				screen [2].Init (charaID).FadeIn ();
			} else {
				Debug.Log ("ChangeDatil curState : " + curState);
				if (curState == MemberScreenState.cardSelect) {
					screen [1].FadeOut ();
					screen [2].Init (charaID).FadeIn ();
				} else {
					// Any state other than cardSelect is rewritten to cardAll, so BackDetail later
					// returns to the member screen.
					curState = MemberScreenState.cardAll;
					screen [1].FadeOut ();
					screen [2].Init (charaID).FadeIn ();
				}
			}
		}

		private bool preTeamSelect;

		public void ChangeMemberScreen (int cardID)
		{
			curState = MemberScreenState.cardSelect;
			// The member screen gets the cardSelect title state and the card ID before the team
			// screen fades.
			screen [1].FadeIn (TeamSelectScreenController.MemberScreenTitleState.cardSelect, cardID);
			screen [0].FadeOut ();
			curType = Type.member;
		}

		public void ChangeBackgroundScreen (bool changeBackScreen)
		{
			// true shows background screen 3 in place of team formation; false reverses it.
			if (changeBackScreen) {
				screen [3].FadeIn ();
				screen [0].FadeOut ();
			} else {
				screen [0].FadeIn ();
				screen [3].FadeOut ();
			}
		}
	}
}
