/*
 * Maps piece ids to the count Text fields that TargetWindow registers, so SetNumberRenderNums can
 * rewrite one; an unregistered id throws KeyNotFoundException.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class targetNumber : MonoBehaviour {

	//IDを登録する
	Dictionary<int, Text> NumRenderIDs = new Dictionary<int,Text>();

	//登録関数
	public void SetTargetNumberRender(int id, Text render){
		Debug.Log ("start = "+id);
		NumRenderIDs.Add (id, render);
	}
	//数値の更新
	public void SetNumberRenderNums(int id, int val){
		Debug.Log ("SetID = "+id);
		Text render = NumRenderIDs [id];
		render.text = val.ToString ();
	}

}
