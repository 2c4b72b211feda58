/*
 * Sends the chosen home background id to the homeBackgroundAPI endpoint with the player's uid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace api {
	public class HomeBackgroundAPI : APIController {
		[System.Serializable]
		public class Params {
			public int backgroundId;
			public Params (int id) {
				backgroundId = id;
			}
		}

		private string apiUrl { 
			get {
				return torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.APIURL + "homeBackgroundAPI";
			}
		}

		private Params data;

		public override void Issue (UnityAction<string> callBack) {
			WWWForm form = new WWWForm ();
			form.AddField ("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			form.AddField ("params", JsonUtility.ToJson (data));

			// The reply reaches callBack after a half-second delay, with the loader shown.
			Post (apiUrl, callBack, form, 0.5f);
		}
		public HomeBackgroundAPI(int id) {
			data = new Params(id);
		}
	}
}
