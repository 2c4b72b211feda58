/*
 * Saves party formations to the partyAPI endpoint. The array of PartyListAPI.Party is wrapped in
 * PartyAPIResult because JsonUtility cannot serialize a bare array, which gives {"party":[...]}.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace api {
	public class PartyAPI : APIController {

		[System.Serializable]
		public class PartyAPIResult {
			public PartyListAPI.Party[] party;
			public PartyAPIResult (PartyListAPI.Party[] party) {
				this.party = party;
			}
		}

		private string apiUrl { 
			get {
				return torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.APIURL + "partyAPI";
			}
		}

		private PartyAPIResult party;

		public override void Issue (UnityAction<string> callBack) {
			WWWForm form = new WWWForm ();
			form.AddField ("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			form.AddField ("params", JsonUtility.ToJson (party));

			// The reply reaches callBack after a half-second delay, with the loader shown.
			Post (apiUrl, callBack, form, 0.5f);
		}

		public PartyAPI(PartyListAPI.Party[] party) {
			this.party = new PartyAPIResult (party);
		}
	}
}
