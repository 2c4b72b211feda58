/*
 * Drives one dialogue cut-in. Initialize takes the Image and hides it. CutInFirstProcess parks the
 * image off-screen and loads its sprite. CutInStart slides it to the center, holds it, slides it
 * out the far side and destroys the object. Callers poll isLoadProcess and isMoving.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace Dialogue{
/// <summary>
/// カットイン1枚：画像を読み込み、横から滑り込んで一定時間止まり、反対側へ抜けて自分を消す。
/// </summary>
public class mDialogueCutInObj : MonoBehaviour {

	private Image cutInImg;
	private RectTransform rectTrans;
	private mainStory.Param myParam;

	[NonSerialized]
	public bool isLoadProcess = false;
	[NonSerialized]
	public bool isMoving = false;

	[Header("動作設定")]
	public float cutInSlideTime = 0.3f;
	public float cutInShowTime = 1.0f;
	public float cutInHideX = 1280f;

	//画像名 例: cutin_aoi_main
	string cutInSpriteName{
		get{
			// For text AOI and template main this gives cutin_aoi_main. Only the text is
			// lowercased.
			return "cutin_" + myParam.text.ToLower() + "_" + myParam.templateName;
		}
	}

	// 右指定は右から、それ以外は左から入る
	float startX{
		get{
			// With the default 1280, a right-side cut-in starts at x 1280 and exits at -1280. Any
			// other position mirrors that.
			return myParam.position.Equals(mDialogueHelper.DIALOGUE_POS_RIGHT) ? cutInHideX : -cutInHideX;
		}
	}

	//コンストラクター
	public void Initialize(){
		cutInImg = GetComponent<Image>();
		rectTrans = GetComponent<RectTransform>();
		// Alpha 0 keeps the image invisible while it sits off-screen and its sprite loads.
		cutInImg.color = new Color(1, 1, 1, 0);
	}

	/// <summary>
	/// カットインの初期処理（画像の読み込み）
	/// </summary>
	public void CutInFirstProcess(mainStory.Param mainStParam){
		myParam = mainStParam;
		rectTrans.anchoredPosition = new Vector2(startX, 0);
		isLoadProcess = true;

		if(!mDialogueHelper.isLocalResource){
			// 画像が無くてもカットインは進める
			AssetBundleRx.LoadBundleSprite(
				cutInSpriteName,
				(Sprite sprite) => {
					cutInImg.sprite = sprite;
					isLoadProcess = false;
				},
				() => {
					isLoadProcess = false;
					Debug.LogWarning(mDialogueHelper.LoadErrorText + cutInSpriteName);
				},
				true);
		}else{
			Sprite sprite = Resources.Load<Sprite>(mDialogueHelper.PATH_CUTIN + cutInSpriteName);
			if(sprite == null){
				Debug.LogWarning(mDialogueHelper.LoadErrorText + mDialogueHelper.PATH_CUTIN + cutInSpriteName);
			}else{
				cutInImg.sprite = sprite;
			}
			// Resources.Load is synchronous, so on the local path the flag clears before this
			// method returns, whether or not a sprite was found.
			isLoadProcess = false;
		}
	}

	/// <summary>
	/// 滑り込み → 表示 → 反対側へ抜ける。終わったら自分を消す
	/// </summary>
	public void CutInStart(){
		isMoving = true;
		cutInImg.color = Color.white;
		rectTrans.DOAnchorPos(Vector2.zero, cutInSlideTime).SetEase(Ease.OutCubic).OnComplete(() => {
			// The exit starts from the center after cutInShowTime and targets -startX, the side
			// opposite the entry. With the defaults the whole run takes 0.3 + 1.0 + 0.3 = 1.6
			// seconds.
			rectTrans.DOAnchorPos(new Vector2(-startX, 0), cutInSlideTime).SetEase(Ease.InCubic).SetDelay(cutInShowTime).OnComplete(() => {
				isMoving = false;
				Destroy(gameObject);
			});
		});
	}
}
}
