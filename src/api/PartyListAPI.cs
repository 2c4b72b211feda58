/*
 * Requests the party list from the partyListAPI endpoint and declares serializable classes for its
 * data: parties, owned cards with their sub and leader skills, backgrounds and the home character.
 * The callback gets the raw reply string. With JsonUtility, the field names of these classes must
 * match the JSON keys exactly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;

namespace api {
	public class PartyListAPI : APIController {
		[System.Serializable]
		public class PartyList {
			public Party[] party;
			public CardList[] cardList;
			public BackgroundList[] backgroundList;
			public HomeCharacter homeCharacter;
			public PartyList () {
				
			}
		}

		[System.Serializable]
		public class Party
		{
			public int no;
			/// <summary>
			/// The four-slot default is replaced by whatever array the constructor receives.
			/// </summary>
			public Member[] member = new Member[4];
			public Party (int no, Member[] member) {
				this.no = no;
				this.member = member;
			}
		}

		[System.Serializable]
		public class Member
		{
			public int uuid;
			public int isLeader;
			public Member (int uid, int leader) {
				uuid = uid;
				isLeader = leader;
			}
		}

		[System.Serializable]
		public class CardList
		{
			public int uuid;
			public int id;
			public string createdTime;
			public int affiliation;
			public string name;
			public string systemName;
			public int characterId;
			public int storyStatus;
			public int rarity;
			public int level;
			public int levelMax;
			public int exp;
			public int expNext;
			public int expStart;
			public int overlapCount;
			/// <summary>
			/// SubSkill and LeaderSkill declare identical fields.
			/// </summary>
			public SubSkill subSkill;
			public LeaderSkill leaderSkill;
			public string skill_wave_file;
			public int card_scenario_level;
			public string card_scenario_title;
			public int voice_scenario_level;
			public string voice_scenario_title;
			public string sub_voice;
			public int favorite;
			public string event_icon_name;
		}

		[System.Serializable]
		public class SubSkill
		{
			public int id;
			public string name;
			public string desc;
			public int level;
			public string effect;
			public int type;
			public int value;
			public int recast;
			public string icon;
		}

		[System.Serializable]
		public class LeaderSkill
		{
			public int id;
			public string name;
			public string desc;
			public int level;
			public string effect;
			public int type;
			public int value;
			public int recast;
			public string icon;
		}

		[System.Serializable]
		public class BackgroundList
		{
			public int id;
		}

		[System.Serializable]
		public class HomeCharacter
		{
			public int id;
			public string systemName;
		}

		private string apiUrl { 
			get {
				return torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.APIURL + "partyListAPI";
			}
		}

		public PartyListAPI () {
			Debug.Log("PartyListAPI");
		}

		public override void Issue (UnityAction<string> callBack) {
			WWWForm form = new WWWForm ();
			List<string> p = new List<string> ();
			form.AddField ("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			// JsonUtility writes a List as an object with no fields, "{}", so params carries no
			// arguments.
			form.AddField ("params", JsonUtility.ToJson (p));

			// Zero delay and no loader on request; Post still calls NowLoadingHide once the reply
			// passes the error check.
			Post (apiUrl, callBack, form, 0, false);
		}
	}
}
