/*
 * Turns server replies into error handling. APIErrorCheck returns true only when status is 0.
 * Otherwise it routes a null reply, maintenance (99999) and other codes to the shared error window
 * or a purchase shortage window. For each code, isAPIErrorCheck picks the window, getErrorDialogue
 * builds the message and getNextScene picks the scene to return to. Network failures always return
 * to Title.
 */
using UnityEngine;
using torretroLib;
using multi;
using SimpleJSON;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace multi {
/// <summary>
/// Game error process.
/// </summary>
public class GameErrorProcess : MonoBehaviour {
/// <summary>
	/// The next scene.
	/// </summary>
	SceneState nextScene;

	/// <summary>
	/// A the PI error check.
	/// </summary>
	/// <param name="data">Data.</param>
	public bool APIErrorCheck(JSONNode data, SceneState nowScene, string form = "", string api = "") {
		// 通信失敗のため、アプリケーションを終了
		if(data == null) {
			// A null node means there is no parsed reply, so the serious-error window opens and
			// the caller must stop.
			isSeriousError();
			return false;
		}

		// メンテナンス情報
		if(data["status"].AsInt == 99999) {
			// Maintenance is checked before the log and the nonzero check, so 99999 never reaches
			// isAPIErrorCheck from here.
			SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Maintenance , getMainteText(data) );

		    return false;
		}

		Debug.Log("Send Form :" + api + " " + form + "\n  API Result : " + data.ToString());

		if(data["status"].AsInt != 0){
			// isAPIErrorCheck reads the current scene from SceneLoadManager itself, so the
			// nowScene argument is not used here.
			isAPIErrorCheck(data["status"].AsInt);

			return false;
		}

		return true;
	}

	public void NetWorkErrorCheck(string error) {
		var str = "通信エラーが発生しました";
		str += "\n\n <size=\"20\"><color=\"teal\">通信環境の良い場所で再度接続してください</color></size> ";

		SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Network, SceneState.Title , str);
	}

	/// <summary>
	/// Sets the error level.
	/// </summary>
	public void isAPIErrorCheck(int status) {
		// 今のシーン取得
		var nowScene = SceneLoadManager.Instance.CurScene;

		// エラー通知文言取得
		var str = getErrorDialogue(status, nowScene);

		// Shortage codes open the purchase shortage window when a controller exists: kind 2 for
		// shrimp codes, 1 for crystal codes and 3 for 60001. Without a controller the error window
		// opens instead, except for 60001, which then shows nothing.
		switch(status) {
			// Error Shrimp
			case 30001:
			case 50001:
				if(PurchaseController.purchaseController != null){
					PurchaseController.purchaseController.createShortageWindow(2); 
				}
				else
					SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Normal, getNextScene(nowScene) , str);
				break;

			// Error Crystal
			case 30002:
			case 60002:
			// 60002 and 60004 have no message of their own, so the fallback window shows the
			// default text.
			case 60004:
			case 40001:
				if(PurchaseController.purchaseController != null){
					PurchaseController.purchaseController.createShortageWindow(1); 
				}
				else
					SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Normal, getNextScene(nowScene) , str);
				break;
			
			// Error Item
			case 30003:
			case 50002:
				SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Normal, SceneState.None , str);
				break;

			case 60001:
				if(PurchaseController.purchaseController != null)
					PurchaseController.purchaseController.createShortageWindow(3); 
				break;

			// 不正な値
			case 30000:
			case 20002:
				// 30000 and 20002 return without any window, though their message has already been
				// built.
				return;

			case 30004:
			case 50003:
			// パラメータ不正エラー
			case 20000:
			case 20001:
				SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Normal, SceneState.None , str);
				
				break;

			// 不明
			default:
				// Unknown codes use the API error type. For example, status 12345 in Home leads
				// back to Title.
				SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.API, getNextScene(nowScene) , str);		
				break;

		}
	}

	/// <summary>
	/// 深刻なエラー
	/// </summary>
	void isSeriousError() {
		var str = "予期せぬエラーです。\n アプリケーションを終了します。";
		SceneDataManager.Instance.ErrorWindow.Execute( ERROR_TYPE.Normal, SceneState.None , str);
	}

	/// <summary>
	/// Gets the error dialogue.
	/// </summary>
	/// <returns>The error dialogue.</returns>
	/// <param name="code">Code.</param>
	/// <param name="now">Now.</param>
	string getErrorDialogue(int code, SceneState now) {
		string str = null;

		switch(code) {
			// Error Shrimp
			case 30001:
			case 50001:
				str = "エビが不足しています。";
				break;
			
			case 30002:
			case 40001:
				str = "クリスタルが不足しています。";
				break;

			// Error Item
			case 30003:
			case 50002:
				str = "アイテムが不足しています。";
				break;

			case 30004:
			case 50003:
				str = "このイベントは現在開催期間中ではありません。";
				break;

			case 20000:
				str = "引き継ぎ用のIDが間違っています。";
				break;

			case 20001:
				str = "引き継ぎ用のIDかパスワードが間違っています。";
				break;

			case 20002:
				str = "このIDは既に使われています。他のIDをご利用下さい。";
				break;

			case 30000:
				str = "引き継ぎ用のIDが間違っています。";
				break;

			case 60001:
				str = "ハートが不足しています。";
				break;

			// Maintenance
			case 99999:
				str = "メンテナンス中です。";
				break;

			default:
				str = "予期せぬエラーが発生しました。\n電波の良いところで再試行して下さい。";
				break;
		}

		// Every message ends with the code in small teal text. For example, 30001 gives the shrimp
		// shortage text followed by "status : 30001".
		str += "\n\n <size=\"20\"><color=\"teal\">status : " + code + "</color></size> ";

		return str;
	}

	string getMainteText(JSONNode data) {
		var str = string.Empty;
		// The server's description comes first in small teal text, then the start time and the
		// planned end time on separate lines.
		str += "<size=\"20\"><color=\"teal\">" + (string)data["maintenanceDesc"] + "</color></size> \n\n";
		str += "開始時刻　　" + (string)data["maintenanceOpenedTime"] + "\n";
		str += "終了予定　　" + (string)data["maintenanceClosedTime"];

		return str;
	}

	/// <summary>
	/// 次のシーンの取得.
	/// </summary>
	/// <returns>The next scene.</returns>
	/// <param name="now">Now.</param>
	SceneState getNextScene(SceneState now) {
		var nextScene = SceneState.None;

		switch(now) {
			// From Game the player goes to Map, or to Home when isTutorial is 0. Unlisted scenes
			// go to Home, or to Title when isTutorial is 0.
			case SceneState.Game:	
				nextScene = SceneState.Map;
				if(SceneDataManager.Instance.PlayerData.isTutorial == 0)
					nextScene = SceneState.Home;
				break;

			case SceneState.Home:
				nextScene = SceneState.Title;
				break;

			case SceneState.UtageDialogue:
				nextScene = SceneState.Home;
				break;

			case SceneState.Novel:
				nextScene = SceneState.ScenarioSelect;
				break;

			case SceneState.ScenarioSelect:
				nextScene = SceneState.Home;
				break;

			case SceneState.Title:
				nextScene = SceneState.Title;
				break;

			case SceneState.Map:
				nextScene = SceneState.Home;
				break;

			default:
				nextScene = SceneState.Home;
				if(SceneDataManager.Instance.PlayerData.isTutorial == 0)
					nextScene = SceneState.Title;
				break;
		}

		return nextScene;
	}

	/// <summary>
	/// Raises the application quit process event.
	/// </summary>
	void ApplicationQuitProcess() {
		Application.Quit();
    }
}

}
