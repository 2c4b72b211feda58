/*
 * Plays cut-in effects for dialogue entries. Initialize loads the cut-in prefab from Resources
 * only when ParamNum is above zero. Each DONext then clones it and runs a coroutine that waits for
 * its load and then its animation, keeping inProcess true meanwhile. After FinishProcess drops the
 * prefab reference, further entries only log an error.
 */
using UnityEngine;
using System.Collections;

namespace Dialogue{

//カットイン管理クラス
public class mDialogueCutInCtrl : mDialogueObjCtrl {

	private const string CutInObjName = "mDialogueCutInObj";
	private mDialogueCutInObj CutInObj;

	private Transform myTrans;

	private AudioClip impactClip;

	//カットインオブジェクトの初期化
	public override void Initialize(){
		base.Initialize();

		if(ParamNum > 0){
			CutInObj = Resources.Load<mDialogueCutInObj>(CutInObjName);
			myTrans = gameObject.transform;
		}
	}

	public override void DONext(mainStory.Param mainStParam){

		if(string.IsNullOrEmpty(mainStParam.templateName)){
			// An empty template name is written back into the parameter as "main", so the cut-in
			// object always receives a value.
			mainStParam.templateName = "main";
		}


		if(CutInObj == null){
			Debug.LogError("mDialogueManager: システムエラーです 実機で重大な動作をする恐れあり：　");
			return;
		}

		// Every entry gets a new instance under this object, so overlapping cut-ins do not share
		// state.
		mDialogueCutInObj cutInObj = Object.Instantiate(CutInObj);
		cutInObj.transform.SetParent(myTrans, false);
		cutInObj.Initialize();

		inProcess = true;

		//カットインアニメーション開始
		StartCoroutine(CutInProcess(cutInObj, mainStParam));

	}

	public override void FinishProcess(bool isPuzzle){
		StopAllCoroutines();
		CutInObj = null;
		myTrans = null;
		isFinish = false;
		inProcess = false;
	}

	/// <summary>
	/// お掃除
	/// </summary>
	public override void Destroy(){
		manager = null;
	}

	//mDialogueCutInObjのクラスをコルーチンで呼び出して制御するコルーチン

	/// <summary>
	/// カットインオブジェクトを呼ぶコルーチン。オブジェクトの読み込みと動作の終了を待つ
	/// </summary>
	/// <returns>The in process.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="mainStParam">Main story parameter.</param>
	private IEnumerator CutInProcess(mDialogueCutInObj obj, mainStory.Param mainStParam){

		// inProcess is cleared only after the object reports both loading and moving as finished.
		obj.CutInFirstProcess(mainStParam);
		while(obj.isLoadProcess){
			yield return null;
		}
		obj.CutInStart();
		while(obj.isMoving){
			yield return null;
		}
		inProcess = false;
	}

}
}
