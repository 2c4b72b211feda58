/*
 * Base for the game's server calls. Each subclass builds a form and calls Post, which shows a
 * loading indicator and records the request so Redo can resend it. Post then posts with a
 * 60-second timeout, waits delayTime seconds, checks the JSON reply for API errors, and only after
 * that invokes the callback. The recorded request is one static field, so Redo repeats whichever
 * Post ran last in any subclass.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UniRx;

namespace api {
	public abstract class APIController
	{
		protected static void Post(string url, UnityAction<string> callBack, WWWForm form, float delayTime, bool isLoadingDisp = true) {
			if (isLoadingDisp) {
				torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingAppear ();
			}

			// Overwritten on every call, before the request goes out.
			memento = new APIMemento (url, callBack, form, delayTime, isLoadingDisp);

			UniRx.ObservableWWW.Post (url, form)
				.Timeout(System.TimeSpan.FromSeconds( 60 ))
				.CatchIgnore((System.TimeoutException er) => {
					if (isLoadingDisp) {
						torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingHide ();
					}
					torretroLib.SingletonMonoBehaviour<multi.ErrorProcess>.Instance.WWWErrorProcess(er);
					return;
				}).CatchIgnore((UniRx.WWWErrorException ex) => {
					if (isLoadingDisp) {
						torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingHide ();
					}
					torretroLib.SingletonMonoBehaviour<multi.ErrorProcess>.Instance.WWWErrorProcess(ex);	
					return;
				})
				.Delay (System.TimeSpan.FromSeconds (delayTime))
				.Subscribe (result => {
					SimpleJSON.JSONNode data = SimpleJSON.JSONNode.Parse(result);

					// A failed error check hides the loader and returns without calling callBack.
					if (!torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.ScenarioSelect, string.Empty, string.Empty)) {
						if (isLoadingDisp) {
							torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingHide ();
						}
						return;
					}

					callBack.Invoke(result);
					Debug.Log("Resutl Hide");

					// Called on success even when isLoadingDisp was false.
					torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingHide ();

				}

			);
		}
		/// <summary>
		/// Resends with the url, callback, form, delay and loading flag of the last Post.
		/// </summary>
		public static void Redo() {
			Post (memento.url, memento.callBack, memento.form, memento.delayTime, memento.isLoadingDisp);
		}
		public abstract void Issue(UnityAction<string> callBack);
		private static bool testFlag = true;
		private static APIMemento memento;
		private struct APIMemento {
			public string url;
			public WWWForm form;
			public UnityAction<string> callBack;
			public float delayTime;
			public bool isLoadingDisp;
			public APIMemento(string url, UnityAction<string> callBack, WWWForm form, float delayTime, bool isLoadingDisp){
				this.url = url;
				this.callBack = callBack;
				this.form = form;
				this.delayTime = delayTime;
				this.isLoadingDisp = isLoadingDisp;
			}
		}
	}
}
