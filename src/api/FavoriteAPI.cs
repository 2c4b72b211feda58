/*
 * Sends the player's favorite member ids to the favoriteAPI endpoint as JSON in the "params" form
 * field, together with the uid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace api {
	public class FavoriteAPI : APIController {
		[System.Serializable]
		public class Favorite
		{
			public int[] member;

			public Favorite(int[] member) {
				this.member = member;
			}
		}

		[System.Serializable]
		public class Param
		{
			public int[] favorite;
			public Param () {
				
			}
		}

		private string apiUrl { 
			get {
				return torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.APIURL + "favoriteAPI";
			}
		}

		private Favorite favorite;

		public override void Issue (UnityAction<string> callBack) {
			WWWForm form = new WWWForm ();
			form.AddField ("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			// JsonUtility writes the Favorite object, so the body looks like {"member":[...]}.
			form.AddField ("params", JsonUtility.ToJson (favorite));

			// The reply reaches callBack after a 0.8 second delay, with the loader shown.
			Post (apiUrl, callBack, form, 0.8f);
		}
		/// <summary>
		/// Each id is logged first; member must be non-null, since its Length is read.
		/// </summary>
		public FavoriteAPI(int[] member) {
			for(var i = 0; i < member.Length; i++) {
				Debug.Log("memberID : "+ member[i]);
			}
			favorite = new Favorite(member);
		}
	}
}
