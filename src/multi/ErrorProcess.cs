/*
 * Singleton that shows network error messages and handles the two buttons on the error window.
 * Each WWWErrorProcess overload and WWWTimeOutError records an error type, then asks the scene's
 * error window to show the same message with the title scene as its target. The return button
 * closes the easing window, loads the title scene and clears UIImage sprites. Retry closes the
 * window, waits a second and calls APIController.Redo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using torretroLib;
using api;

namespace multi
{
	public class ErrorProcess : SingletonMonoBehaviour<ErrorProcess>
	{
		/// <summary> エラー時のウィンドウ処理
		/// 
		/// </summary>
		/// 
		[SerializeField] EasingWindow errowWindow;
		//エラー時のイベント
		List<Action<int>> errorEvent = new List<Action<int>>();
		enum errorType
		{
			CommunicationEnvironmentError = 0, //通信環境エラー
			TimeOut,
		}
		private errorType type = new errorType();
		private void Awake()
		{
			// Button 0 is back and button 1 is retry, so the easing window needs at least two
			// buttons.
			errowWindow.easingBtn[0].Decision(returnBtn);
			errowWindow.easingBtn[1].Decision(retry);

			//エラー時のイベントを登録
			var sceneLoad = SceneLoadManager.Instance;
			// Index 0 loads the title scene and is the entry the back button invokes. Index 1
			// reloads the current scene. Neither uses the int passed in.
			errorEvent.Add(t => sceneLoad.LoadNextScene(SceneState.Title));
			errorEvent.Add(t => sceneLoad.LoadNextScene(sceneLoad.CurScene));
		}

		/// <summary>
		/// 通信エラー処理
		/// </summary>
		public void WWWErrorProcess(UniRx.WWWErrorException ex)
		{
			Debug.Log("通信環境エラー");
			type = errorType.CommunicationEnvironmentError;
			var errorStr = "通信エラーが発生しました";
			errorStr += "\n\n <size=\"20\"><color=\"teal\">通信環境の良い場所で再度接続してください</color></size> ";

			SceneDataManager.Instance.ErrorWindow.Execute(ERROR_TYPE.Network,
				SceneState.Title, errorStr);
		}

		/// <summary>
		/// 通信エラー処理
		/// </summary>
		public void WWWErrorProcess(System.TimeoutException er)
		{
			Debug.Log("TimeOut");
			type = errorType.TimeOut;

			var errorStr = "通信エラーが発生しました";
			errorStr += "\n\n <size=\"20\"><color=\"teal\">通信環境の良い場所で再度接続してください</color></size> ";


			SceneDataManager.Instance.ErrorWindow.Execute(ERROR_TYPE.Network,
				SceneState.Title, errorStr);
		}

		public void WWWTimeOutError()
		{
			Debug.Log("TimeOut");
			type = errorType.TimeOut;

			var errorStr = "通信エラーが発生しました";
			errorStr += "\n\n <size=\"20\"><color=\"teal\">通信環境の良い場所で再度接続してください</color></size> ";


			SceneDataManager.Instance.ErrorWindow.Execute(ERROR_TYPE.Network,
				SceneState.Title, errorStr);
		}

		/// <summary> ウィンドウ内のボタン処理
		/// 
		/// </summary>
		///エラー時の戻るボタン
		void returnBtn()
		{
			StartCoroutine(errowWindow.WindowClose());
			errorEvent[0](((int)type));
			UIImage.DeleteSprites();
		}
		//エラー時のリトライボタン
		void retry()
		{
			StartCoroutine(retryIE());
		}

		//リトライ処理
		IEnumerator retryIE()
		{
			StartCoroutine(errowWindow.WindowClose());
			// The close coroutine is not awaited; the retry starts one second after the close
			// begins.
			yield return new WaitForSeconds(1f);
			APIController.Redo();
		}


	}
}
