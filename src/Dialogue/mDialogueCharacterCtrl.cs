/*
 * Drives the left and right character portraits of a dialogue scene from story parameters.
 * Initialize builds a pool of ParamNum portrait objects from the CharacterObj template. Entries
 * that are not balloons, cut-ins, clears or slide-outs take the next unused pool entry, wait for
 * its sprite to load, then swap it into the left or right slot with a slide or a fade.
 * leftCharacter and rightCharater hold the portraits now on stage, and inProcess stays true while
 * a swap coroutine runs. Balloon entries only highlight or dim whoever is present, while
 * ClearProcess empties both slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Dialogue{
public class mDialogueCharacterCtrl : mDialogueObjCtrl {

	public mDialogueCharacterObj CharacterObj;
	private Transform characterTrans;

	//現在舞台にいるキャラクターオブジェクト
	private mDialogueCharacterObj leftCharacter;
	private mDialogueCharacterObj rightCharater;

	//複数のキャラ登場に対応したリスト
	private List<mDialogueCharacterObj> characterObjList;
	/// <summary>
	/// Index of the next unused pooled portrait. It only ever increases, so a scene can bring on at
	/// most ParamNum portraits in all: with ParamNum 3, the fourth swap hits the guard in
	/// LeftProcess or RightProcess.
	/// </summary>
	private int characterObjIdx;

	//0.2秒のウェイト
	private WaitForSeconds slideInWait = new WaitForSeconds(0.2f);

	//キャラクター表示オブジェクトの初期化
	public override void Initialize() {
		base.Initialize();
		//キャラクターを表示する時の親オブジェクト
		characterTrans = gameObject.transform;
		// The template is switched on before cloning, because Instantiate copies its active state.
		// It is switched off again afterwards so only the clones show.
		CharacterObj.gameObject.SetActive(true);

		//パラメーター数分のキャラクターオブジェクトを用意しておく
		characterObjIdx = 0;
		characterObjList = new List<mDialogueCharacterObj>();
		for(int i = 0; i < ParamNum; i++){
			mDialogueCharacterObj characterObj = Object.Instantiate(CharacterObj);
			characterObj.transform.SetParent(characterTrans, false);
			characterObj.Initialize();
			characterObjList.Add(characterObj);
		}

		CharacterObj.gameObject.SetActive(false);
	}

	//キャラクターと吹き出しのみ、送られるjsonが違い、二回目以降は1CLICK内で完結することが多そう
	public override void DONext(mainStory.Param mainStParam) {

		// A balloon entry's position names the speaker; both on-stage portraits get it so each can
		// decide whether to light up or dim.
		if(mainStParam.type.Equals("吹き出し")){
			TalkerChange(mainStParam.position);
			return;
		}

		// Cut-in entries never change the portrait slots. With a left position they only log a
		// warning when one of the slots is empty.
		if(mainStParam.type.Equals("カットイン")){
			if(mainStParam.position.Equals("左")){
				if(leftCharacter == null){
					Debug.LogWarning("mDialogueManager: カットイン位置が正しくないと思われます");
				}else if(rightCharater == null){
					Debug.LogWarning("mDialogueManager: カットイン位置が正しくないと思われます");
				}
			}
			return;
		}

		//二回目以降はJSON的に発言者以降が変化するだけのようなのでそれでモデル固定でキャラ移動とか表情を変更とかする感じに（二回目以降は配列外から指定が来てるので注意
		string position = mainStParam.position;
		// Lowercased so that "Clear" or "SlideOut" in the data match the checks here and in the
		// side coroutines.
		string animation = mainStParam.animation.ToLower();

		// Clear does not set inProcess, so the caller is not held while the portraits slide away.
		if(animation.Equals("clear")){
			StartCoroutine(ClearProcess());
			return;
		}

		inProcess = true;

		//	本来当人の左右から見て
		if(position.Equals("左")){
			StartCoroutine(LeftProcess(mainStParam));
		}else if(position.Equals("右")){
			StartCoroutine(RightProcess(mainStParam));
		}else{
			Debug.LogWarning("位置指定が不正です");
		}
	}

	/// <summary>
	/// Either value of isPuzzle stops running swaps, sets isFinish and starts ClearProcess, which
	/// then waits for both exits before clearing the flags.
	/// </summary>
	public override void FinishProcess(bool isPuzzle){
		StopAllCoroutines();
		if(isPuzzle){
			isFinish = true;
			StartCoroutine(ClearProcess());
		}else{
			isFinish = true;
			StartCoroutine(ClearProcess());
		}
	}

	/// <summary>
	/// お掃除
	/// </summary>
	public override void Destroy(){
		// Only references and the list are released here; the pooled GameObjects themselves are
		// not destroyed.
		CharacterObj = null;
		characterTrans = null;
		characterObjList.Clear();
		characterObjList = null;
		manager = null;
	}

	/// <summary>
	/// 顔グラを左から処理させる
	/// </summary>
	/// <returns>The process.</returns>
	/// <param name="mainStParam">Main story parameter.</param>
	private IEnumerator LeftProcess(mainStory.Param mainStParam){
		string animation = mainStParam.animation.ToLower();
		// Mob portraits share one text value, so the template name is appended to tell them apart:
		// text "Mob" with template "B" gives "mobb". CharacterFirstProcess builds characterName
		// the same way, so the later comparison works.
		string characterName = mainStParam.text.ToLower().Equals("mob") ?
			mainStParam.text.ToLower() + mainStParam.templateName.ToLower() : mainStParam.text.ToLower();

		// A slide-out only sends the current left portrait away and empties the slot; it uses no
		// pool entry.
		if(animation.Equals("slideout") && leftCharacter != null){
			leftCharacter.CharacterSlideOut();
			leftCharacter = null;
			inProcess = false;
			yield break;
		}

		//複数登場時のエラー防止
		if(characterObjIdx >= characterObjList.Count){
			Debug.LogError("mDialogueManager: システムエラーです 実機で重大な動作をする恐れあり：　");
			yield break;
		}

		// The offset is looked up by the plain lowercased text, so every mob variant shares one
		// offset.
		characterObjList[characterObjIdx].CharacterFirstProcess(mainStParam, getCharaPosAdjustMent(mainStParam.text.ToLower()));

		// The swap must not start before the sprite is in place, so this polls each frame until
		// loading ends, whether it succeeded or failed.
		while(characterObjList[characterObjIdx].isLoadProcess){
			yield return null;
		}

		//キャラクターがいない場合はスライドイン
		if(leftCharacter == null){
			characterObjList[characterObjIdx].CharacterSlideIn();
			leftCharacter = characterObjList[characterObjIdx];
			//modelは同じ場合はフェードだけで
		}else if(leftCharacter.characterName.Equals(characterName)){
			leftCharacter.CharacterFadeOut();
			characterObjList[characterObjIdx].CharacterFadeIn();
			leftCharacter = characterObjList[characterObjIdx];
			//違う場合はスライドアウトで白抜けを防ぎながら
		}else{
			// A different character slides off while the new one slides in over it.
			leftCharacter.CharacterSlideOut();
			characterObjList[characterObjIdx].CharacterSlideIn();
			leftCharacter = characterObjList[characterObjIdx];
		}
		characterObjIdx ++;
		inProcess = false;
	}

	/// <summary>
	/// 顔グラを右から処理させる
	/// </summary>
	/// <returns>The process.</returns>
	/// <param name="mainStParam">Main story parameter.</param>
	private IEnumerator RightProcess(mainStory.Param mainStParam){
		// Mirrors LeftProcess for the right slot, with the same name rule, slide-out shortcut,
		// pool guard and swap choices.
		string animation = mainStParam.animation.ToLower();
		string characterName = mainStParam.text.ToLower().Equals("mob") ?
			mainStParam.text.ToLower() + mainStParam.templateName.ToLower() : mainStParam.text.ToLower();

		if(animation.Equals("slideout") && rightCharater != null){
			rightCharater.CharacterSlideOut();
			rightCharater = null;
			inProcess = false;
			yield break;
		}

		//複数登場時のエラー防止
		if(characterObjIdx >= characterObjList.Count){
			Debug.LogError("mDialogueManager: システムエラーです 実機で重大な動作をする恐れあり：　");
			yield break;
		}

		characterObjList[characterObjIdx].CharacterFirstProcess(mainStParam, getCharaPosAdjustMent(mainStParam.text.ToLower()));

		while(characterObjList[characterObjIdx].isLoadProcess){
			yield return null;
		}

		//キャラクターがいない場合はスライドイン
		if(rightCharater == null){
			characterObjList[characterObjIdx].CharacterSlideIn();
			rightCharater = characterObjList[characterObjIdx];
			//modelは同じ場合はフェードだけで
		}else if(rightCharater.characterName.Equals(characterName)){
			rightCharater.CharacterFadeOut();
			characterObjList[characterObjIdx].CharacterFadeIn();
			rightCharater = characterObjList[characterObjIdx];
			//違う場合はスライドアウトで白抜けを防ぎながら
		}else{
			rightCharater.CharacterSlideOut();
			characterObjList[characterObjIdx].CharacterSlideIn();
			rightCharater = characterObjList[characterObjIdx];
		}
		characterObjIdx ++;
		inProcess = false;
	}

	/// <summary>
	/// キャラクターが消灯されるアニメーション
	/// </summary>
	private IEnumerator ClearProcess(){

		// Both portraits slide toward their hidden positions; each destroys itself when its tween
		// completes.
		if(leftCharacter != null){
			leftCharacter.CharacterSlideOut();
		}
		if(rightCharater != null){
			rightCharater.CharacterSlideOut();
		}


		// Only while finishing does this wait for both exits before clearing isFinish and
		// inProcess. A plain clear empties the slots at once.
		if(isFinish){
			if(leftCharacter != null){
				while(leftCharacter.isMoving){
					yield return null;
				}
			}
			if(rightCharater != null){
				while(rightCharater.isMoving){
					yield return null;
				}
			}
			isFinish = false;
			inProcess = false;

		}

		leftCharacter = null;
		rightCharater = null;
	}


	//吹き出し送り時の挙動チェンジ　全オブジェクトに送るがOFF出ない時は反応させないように
	private void TalkerChange(string position){
		if(leftCharacter != null){
			leftCharacter.CharacterWait(position);
		}
		if(rightCharater != null){
			rightCharater.CharacterWait(position);
		}
	}

	/// <summary>
	/// キャラクターのposition調整を行うKey横がmodelの名前、horizontalが横移動幅
	/// </summary>
	/// <returns>Character position adjust ment.</returns>
	/// <param name="characterName">Character name.</param>
	private float getCharaPosAdjustMent(string characterName){
		// Entries in manager.CharaPosList add to the x of the show and wait positions; a name with
		// no entry gets 0.
		if(manager.CharaPosList.ContainsKey(characterName)){
			return manager.CharaPosList[characterName];
		}
		return 0;
	}
}
}
