/*
 * Posts the selected home character's card name and id to the homeCharacterAPI endpoint with the
 * player's uid. The request body is HomeCharaData serialized by JsonUtility. Player holds a home
 * character name and id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace api {
	public class HomeCharacterAPI : APIController {
		[System.Serializable]
		public class HomeCharaData {
			public string characterCardName;
			public int characterId;
			public HomeCharaData (string cardName, int id) {
				characterCardName = cardName;
				characterId = id;
			}
		}

		[SerializeField]
		public class HomeChara {
			public Player player;
			public HomeChara () {

			}
		}
		[System.Serializable]
		public class Player {
			public string homeCharacterName;
			public int homeCharacterId;
			public Player() {
			}
		}

		private string apiUrl { 
			get {
				return torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.APIURL + "homeCharacterAPI";
			}
		}

		HomeCharaData data;

		public override void Issue (UnityAction<string> callBack) {
			WWWForm form = new WWWForm ();
			form.AddField ("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			// Produces JSON such as {"characterCardName":"...","characterId":3}.
			form.AddField ("params", JsonUtility.ToJson (data));

			// The reply reaches callBack after a half-second delay, with the loader shown.
			Post (apiUrl, callBack, form, 0.5f);
		}
		public HomeCharacterAPI (string cardName, int id) {
			data = new HomeCharaData (cardName, id);
		}
	}
}
