/*
 * Keeps the parsed party-list response in a singleton and answers lookups about parties, cards,
 * the home character and backgrounds. Init parses the JSON and builds the id-to-card map and the
 * favorite flags. Later responses (home character, party, favorites) replace parts of that state.
 * Favorites live in three places. favoriteCardsInfo maps a card id to a 0/1 flag that
 * Add/DeleteFavoriteCard change. favoriteCards holds the ids from the last server list.
 * curFavoriteCards records ids toggled on screen since the last favorites response. Most lookups
 * read partyList or card, so Init has to run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using api;

namespace TeamSelect {
	/// <summary>
	/// Singleton that the team-select screens read through
	/// SingletonMonoBehaviour&lt;TeamListAPIManager&gt;.Instance.
	/// </summary>
	public class TeamListAPIManager : torretroLib.SingletonMonoBehaviour<TeamListAPIManager> {
		/// <summary>
		/// Card id to card, filled by Init. Card, GetHomeCard, HomeCharaCard and
		/// GetEventSkillIconName index it directly, so an unknown id throws KeyNotFoundException.
		/// </summary>
		Dictionary<int, PartyListAPI.CardList> card = new Dictionary<int, PartyListAPI.CardList>();
		PartyListAPI.PartyList partyList;
		/// <summary>
		/// Stays null until CallHomeAPI runs. While it is null, HomeCharaName and GetHomeCard fall
		/// back to partyList.homeCharacter.
		/// </summary>
		HomeCharacterAPI.HomeChara homeChara = null;
		/// <summary>
		/// Card id to favorite flag (1 = favorite, 0 = not). It starts from Init and afterwards
		/// changes only through AddFavoriteCard and DeleteFavoriteCard.
		/// </summary>
		Dictionary<int, int> favoriteCardsInfo = new Dictionary<int, int>();
		/// <summary>
		/// Set by CallParyAPI. When it is non-null, PartyInfo returns its parties instead of the
		/// ones parsed in Init.
		/// </summary>
		PartyListAPI.PartyList party = null;
		List<int> favoriteCards = new List<int>();
		FavoriteAPI.Param favoirteParam;
		/// <summary>
		/// 現在の画面表示しているお気に入りのカードID
		/// </summary>
		List<int> curFavoriteCards = new List<int>();
		/// <summary>
		/// Copy of favoriteCards taken just before a favorites response replaces it.
		/// DeleteFavoriteCard() reads it and then clears it.
		/// </summary>
		List<int> preFavoriteMember = new List<int>();
		public TeamListAPIManager() { }
		void Awake() {
			// A second instance removes only this component, so the first Instance keeps its
			// loaded data.
			if (this != Instance) {
				Destroy(this);
				return;
			}
		}
		/// <summary>
		/// パーティーリストのAPIの結果を読み込む
		/// </summary>
		/// <param name="result"></param>
		public void Init(string result) {
			partyList = JsonUtility.FromJson<PartyListAPI.PartyList>(result);
			// Dictionary.Add throws on a repeated card id, whether it repeats within one response
			// or across a second Init on the same instance.
			for (int i = 0; i < partyList.cardList.Length; i++) {
				if (partyList.cardList[i].favorite == 1) {
					favoriteCards.Add(partyList.cardList[i].id);
				}
				favoriteCardsInfo.Add(partyList.cardList[i].id, partyList.cardList[i].favorite);
				card.Add(partyList.cardList[i].id, partyList.cardList[i]);
			}
		}
		public List<int> FavoriteCardsToSort() {
			List<int> cards = new List<int>();
			// Returns ids whose flag is 1, in dictionary order. Unlike favoriteCards, this
			// includes local Add/Delete changes that have not been reloaded from the server.
			foreach (KeyValuePair<int, int> g in favoriteCardsInfo) {
				if (g.Value == 1) {
					cards.Add(g.Key);
				}
			}
			return cards;
		}
		/// <summary>
		/// お気に入りに登録されているかの確認
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool CheckFavoirteCard(int index) {
			// The indexer throws for an id that Init did not load.
			bool result = (favoriteCardsInfo[index] == 1) ? true : false;
			return result;
		}
		public int[] FavoriteCards() {
			return favoriteCards.ToArray();
		}
		/// <summary>
		/// お気に入りにカードを追加する時に呼び出す
		/// </summary>
		/// <param name="cardID"></param>
		public void AddFavoriteCard(int cardID) {
			// Toggling first means that adding and then removing the same id before the next
			// favorites response leaves it out of curFavoriteCards.
			checkCurFavoriteCardList(cardID);
			favoriteCardsInfo[cardID] = 1;
		}
		/// <summary>
		/// 確認用
		/// </summary>
		/// <param name="cardID"></param>
		/// <returns></returns>
		public int CheckFavoriteCard(int cardID) {
			// When nothing matches, Find returns 0, so a cardID of 0 yields 1 whether or not it is
			// in the list.
			int result = favoriteCards.Find((int p) => p == cardID);
			if (cardID == result) {
				return 1;
			}
			return 0;
		}
		public int FavirteCardID(int index) {
			return favoriteCards[index];
		}
		/// <summary>
		/// お気に入りにカードを解除する時に呼び出す
		/// </summary>
		/// <param name="cardID"></param>
		public void DeleteFavoriteCard(int cardID) {
			checkCurFavoriteCardList(cardID);
			Debug.Log("Delete Card : " + cardID);
			favoriteCardsInfo[cardID] = 0;
		}
		/// <summary>
		/// curFavoriteCardListにカードを追加、削除するときに
		/// </summary>
		/// <param name="cardID"></param>
		void checkCurFavoriteCardList(int cardID) {
			bool result = false;

			// Toggles cardID in the list, removing only the first match. Example: with [5, 7],
			// cardID 7 gives [5], and cardID 9 gives [5, 9].
			for (int i = 0; i < curFavoriteCards.Count; i++) {
				//Listのデータの中にデータがあった場合
				if (curFavoriteCards[i] == cardID) {
					//trueにして終了
					result = true;
					curFavoriteCards.RemoveAt(i);
					break;
				}
			}
			//cardIDがListのデータにはなかった場合、ListにcardIDを追加。
			if (!result) {
				curFavoriteCards.Add(cardID);
			}
		}
		/// <summary>
		/// お気に入りのカード最大数制限
		/// </summary>
		/// <returns></returns>
		public bool LimitFavoriteCard() {
			int count = 0;
			foreach (KeyValuePair<int, int> g in favoriteCardsInfo) {
				if (g.Value == 1) {
					count++;
				}
			}
			// Returns true once 100 or more flags are 1. For example, 99 favorites gives false and
			// 100 gives true.
			bool result = (count < 100) ? false : true;
			return result;
		}
		public int FavirteCardLength() {
			return favoriteCards.Count;
		}
		public int[] FavoriteCardList_Array() {
			// Returns the ids toggled since the last CallFavoriteMemmber.
			Debug.Log("curFavoriteCardsCount : " + curFavoriteCards.Count);
			return curFavoriteCards.ToArray();
		}
		public void CallHomeAPI(string result) {
			homeChara = JsonUtility.FromJson<HomeCharacterAPI.HomeChara>(result);
		}

		public void CallParyAPI(string result) {
			party = JsonUtility.FromJson<PartyListAPI.PartyList>(result);
		}

		/// <summary>
		/// Returns the ids that were in the previous server list but are missing from the current
		/// favoriteCards, then clears the snapshot. Example: snapshot [3, 8] and current [8] give
		/// [3]. A second call before another favorites response returns an empty array.
		/// </summary>
		public int[] DeleteFavoriteCard() {
			List<int> list = new List<int>();
			for (int i = 0; i < preFavoriteMember.Count; i++) {
				if (CheckFavoriteCard(preFavoriteMember[i]) == 0) {
					list.Add(preFavoriteMember[i]);
				}
			}
			preFavoriteMember.Clear();
			int[] result = list.ToArray();
			return result;
		}

		public void CallFavoriteMemmber(string result) {
			favoirteParam = JsonUtility.FromJson<FavoriteAPI.Param>(result);
			// The on-screen toggles are dropped even when parsing yields null.
			curFavoriteCards.Clear();
			if (favoirteParam != null) {
				// The snapshot is a copy, so clearing favoriteCards next does not empty it.
				// favoriteCardsInfo is left untouched here.
				preFavoriteMember = new List<int>(favoriteCards);
				favoriteCards.Clear();
				for (int i = 0; i < favoirteParam.favorite.Length; i++) {
					favoriteCards.Add(favoirteParam.favorite[i]);
				}
			} else {
				Debug.Log("FavoriteParamがNull");
			}
		}

		public PartyListAPI.Party[] PartyInfo() {
			// Returns the stored array itself, so edits made by callers such as
			// TeamScreen.CheckPartyMember change the data held here.
			return (party != null) ? party.party : partyList.party;
		}

		public PartyListAPI.CardList[] CardInfo() {
			return partyList.cardList;
		}

		public PartyListAPI.CardList Card(int id) {
			return card[id];
		}

		public string HomeCharaName() {
			// Prefers the home character name from the home API result, otherwise the systemName
			// from the party list.
			return homeChara != null ? homeChara.player.homeCharacterName : partyList.homeCharacter.systemName;
		}
		/// <summary>
		/// With a home API result, looks for the card whose systemName equals the home character
		/// name. If none matches, it falls back to the card with id 0, which throws if no such id
		/// exists.
		/// </summary>
		public PartyListAPI.CardList GetHomeCard() {
			if (homeChara == null) {
				return HomeCharaCard();
			} else {
				foreach (KeyValuePair<int, PartyListAPI.CardList> g in card) {
					if (g.Value.systemName == homeChara.player.homeCharacterName) {
						return g.Value;
					}
				}
			}
			return card[0];
		}

		/// <summary>
		/// ホームキャラクターの情報取得
		/// </summary>
		/// <returns></returns>
		public PartyListAPI.HomeCharacter HomeCharacterInfo() {
			return partyList.homeCharacter;
		}

		/// ホームキャラクターのカードを取りだす 
		/// <returns></returns>
		public PartyListAPI.CardList HomeCharaCard() {
			// Looks the card up by the party list's home character id.
			return card[HomeCharacterInfo().id];
		}
		public PartyListAPI.BackgroundList[] BackgroundList() {
			return partyList.backgroundList;
		}
		public string GetEventSkillIconName(int id) {
			Debug.Log("ID : " + id);
			var name = card[id].event_icon_name;
			// An empty icon name comes back as null, and a null name also passes through as null.
			return (name != string.Empty) ? name : null;
		}

		/// <summary>
		/// 登録しているカードの情報を保持しておく構造体
		/// </summary>
		public struct FavoriteCard {
			/// <summary>
			/// カードID
			/// </summary>
			public int CardID;
			/// <summary>
			/// 登録名
			/// </summary>
			public string Name;
			/// <summary>
			///登録しているカードかどうか 
			/// </summary>
			public int Favorite;

			/// <summary>
			/// 保持しているカードの情報の初期化
			/// </summary>
			/// <param name="cardID">Card identifier.</param>
			/// <param name="name">Name.</param>
			/// <param name="favorite">If set to <c>true</c> favorite.</param>
			public FavoriteCard(int cardID, string name, int favorite) {
				CardID = cardID;
				Name = name;
				Favorite = favorite;
			}
		}

	}
}
