/*
 * One pooled dialogue portrait: an Image whose RectTransform DOTween moves between hidden, shown
 * and dimmed waiting positions on its left or right side. CharacterFirstProcess has to run first.
 * It stores the parameter that fixes side, name and sprite, then starts the sprite load, and
 * isLoadProcess stays true until that load ends. The slide and fade methods set isMoving, which
 * the controller polls, and the tweens clear it when they complete. The two exit animations finish
 * by deactivating and destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System;

namespace Dialogue{
public class mDialogueCharacterObj : MonoBehaviour {

	private Image characterImg;
	private RectTransform rectTrans;
	private mainStory.Param myParam;

	[NonSerialized]
	public bool isLoadProcess = false;
	[NonSerialized]
	public bool isMoving = false;
	[NonSerialized]
	public string characterName;

	/// <summary>
	/// Horizontal offset from the controller, added to the show and wait positions but not to the
	/// hidden ones.
	/// </summary>
	private float positionAdjustment;		//スプライトの移動調整位置

	//位置調整等設定
	[Header("位置設定")]
	public Vector2 leftHide_Pos = new Vector2(-750, -145);
	public Vector2 rightHide_Pos = new Vector2(750, -145);
	public Vector2 leftWait_Pos = new Vector2(-140, -170);
	public Vector2 rightWait_Pos = new Vector2(140, -170);
	public Vector2 leftShow_Pos = new Vector2(-120, -145);
	public Vector2 rightShow_Pos = new Vector2(120, -145);


	//動き調整設定
	[Header("動作設定")]
	public float characterSlideTime = 0.5f;
	public float characterFadeTime = 0.3f;
	public float characterChangeTime = 0.15f;
	public Ease characterSlideEase = Ease.OutCubic;
	public Ease characterChangeEase = Ease.InOutQuint;

	//非推奨 デフォルトの処理です
	//スプライトの横サイズ（OutofBundleの場合。640x480で取ってるので、600くらい
	private float characterWidth = 600;
	private Vector2 leftSide_pivot = Vector2.zero;
	private Vector2 rightSide_pivot = new Vector2(1, 0);
	private Vector2 rightSide_Anchor = new Vector2(1, 0);
	/// <summary>
	/// Grey tint given to a portrait that is present but not speaking.
	/// </summary>
	private Color waitCol = new Color(0.7f, 0.7f, 0.7f, 1);
	private Color fadeoutCol = new Color(1, 1, 1, 0);

	string characterSpriteName{
		get{
			if(myParam != null){
				// For example, text "Hero" and template "smile" give "hero_smile". Only the text
				// part is lowercased.
				return myParam.text.ToLower() + "_" + myParam.templateName;
			}
			return null;
		}
	}
	string characterSpritePath{
		get{
			// With the same example, the local resource path is
			// "characters/hero_dialogue/hero_smile".
			return "characters/" + myParam.text.ToLower() + "_dialogue/";
		}
	}
	Vector2 showPos{
		get{
			if(isLeft){
				// Left with an offset of 30 gives (-90, -145); right gives (150, -145).
				return leftShow_Pos + new Vector2(positionAdjustment, 0);
			}
			return rightShow_Pos + new Vector2(positionAdjustment, 0);
		}
	}
	Vector2 hidePos{
		get{
			if(isLeft){
				return leftHide_Pos;
			}
			return rightHide_Pos;
		}
	}
	Vector2 waitPos{
		get{
			if(isLeft){
				return leftWait_Pos + new Vector2(positionAdjustment, 0);
			}
			return rightWait_Pos + new Vector2(positionAdjustment, 0);
		}
	}
	/// <summary>
	/// The side depends only on the stored parameter; anything other than "左" counts as right.
	/// </summary>
	bool isLeft{
		get{
			if(myParam == null){
				return false;
			}
			if(myParam.position.Equals("左")){
				return true;
			}
			return false;
		}
	}

	//コンストラクター
	public void Initialize(){
		characterImg = GetComponent<Image>();
		rectTrans = GetComponent<RectTransform>();
		characterImg.color = fadeoutCol;
		// New portraits start fully transparent and off screen on the left.
		rectTrans.anchoredPosition = leftHide_Pos;
	}


	/// <summary>
	/// キャラクターの初期処理
	/// </summary>
	/// <param name="mainStParam">Main story parameter.</param>
	/// <param name="charaPos">Chara position.</param>
	public void CharacterFirstProcess(mainStory.Param mainStParam, float charaPos){
		myParam = mainStParam;
		positionAdjustment = charaPos;
		// Same naming rule as the controller, so its same-model check compares like with like.
		characterName = mainStParam.text.ToLower().Equals("mob") ?
			mainStParam.text.ToLower() + mainStParam.templateName.ToLower() : mainStParam.text.ToLower();
			
		isLoadProcess = true;
		setUpCharacter();
	}

	public void CharacterSlideIn(){
		isMoving = true;
		// Running tweens are killed without completing them, so each new tween starts from
		// wherever the portrait currently is.
		rectTrans.DOKill(false);
		characterImg.DOKill(false);
		characterImg.DOColor(Color.white, characterFadeTime);
		rectTrans.DOAnchorPos(showPos, characterSlideTime).SetEase(characterSlideEase).OnComplete(moveFinish);
	}

	public void CharacterFadeIn(){
		isMoving = true;
		rectTrans.DOKill(false);
		characterImg.DOKill(false);
		// A fade-in skips the slide and jumps straight to the shown position.
		rectTrans.anchoredPosition = showPos;
		characterImg.DOColor(Color.white, characterFadeTime).OnComplete(moveFinish);
	}

	public void CharacterWait(string position){
		isMoving = true;
		rectTrans.DOKill(false);
		// Only the portrait on the speaker's side is restored to white at its shown position;
		// every other portrait is dimmed and moved to its wait position over the shorter change
		// time.
		if(position.Equals(myParam.position)){
			characterImg.DOComplete(false);
			characterImg.DOColor(Color.white, characterSlideTime);
			rectTrans.DOAnchorPos(showPos, characterSlideTime).SetEase(characterSlideEase).OnComplete(moveFinish);
		}else{
			characterImg.DOKill(false);
			characterImg.DOColor(waitCol, characterChangeTime);
			rectTrans.DOAnchorPos(waitPos, characterChangeTime).SetEase(characterChangeEase).OnComplete(moveFinish);
		}
	}

	public void CharacterSlideOut(){
		isMoving = true;
		rectTrans.DOKill(false);
		characterImg.DOKill(false);
		// The exit takes characterSlideTime + 0.5, 1.0 s by default, and ends with the object
		// destroyed.
		rectTrans.DOAnchorPos(hidePos, characterSlideTime + 0.5f).SetEase(characterSlideEase).OnComplete(characterDestory);
	}

	public void CharacterFadeOut(){
		isMoving = true;
		rectTrans.DOKill(false);
		characterImg.DOKill(false);
		// The position settles quickly at about 0.075 s by default while the alpha fades over 0.6
		// s, after which the object is destroyed.
		rectTrans.DOAnchorPos(showPos, characterChangeTime * 0.5f);
		characterImg.DOColor(fadeoutCol, characterFadeTime + 0.3f).OnComplete(characterDestory);
	}


	private void moveFinish(){
		isMoving = false;
	}

	private void characterDestory(){
		isMoving = false;
		StartCoroutine(DestoryProcess());
	}

	private void setUpCharacter(){
		// Right-hand portraits switch to a bottom-right anchor and pivot before being placed at
		// their hidden spot.
		if(!isLeft){
			rectTrans.anchorMin = rightSide_Anchor;
			rectTrans.anchorMax =rightSide_Anchor;
			rectTrans.pivot = rightSide_pivot;
			rectTrans.anchoredPosition = rightHide_Pos;
		}

		// The bundle load completes through callbacks, and both success and failure clear
		// isLoadProcess so the controller's wait ends either way.
		if(!mDialogueHelper.isLocalResource){
		AssetBundleRx.LoadBundleSprite(
			characterSpriteName, 
			(Sprite sprite) =>{
				characterImg.sprite = sprite;
				isLoadProcess = false;
			},
			() => {
					isLoadProcess = false;
					Debug.LogWarning("mDialogueManager: このキャラクター画像が見つかりません：　" + characterSpriteName);
			},
			true);
		}else{
			// A local load is synchronous; a missing sprite only logs and keeps the previous one.
			Sprite sprite = Resources.Load<Sprite>(characterSpritePath + characterSpriteName);
			if(sprite == null){
				Debug.LogWarning("mDialogueManager: このキャラクター画像が見つかりません：　" + characterSpritePath + characterSpriteName);
			}else{
				characterImg.sprite = sprite;
			}
			isLoadProcess = false;
		}
	}

	private IEnumerator DestoryProcess(){
		gameObject.SetActive(false);
		Destroy(gameObject);
		yield return null;
		characterImg.sprite = null;
		Resources.UnloadAsset(characterImg.sprite);
	}
}
}
