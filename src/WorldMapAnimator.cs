/*
 * Plays the world map's entry animations. Initialize hides the tag image off to the right, resets
 * the swipe control, and resets every creator container with its index. FadeInAnim and FadeOutAnim
 * add a container to animationContainer, start its fade, and watch its IsAnimation. The first time
 * that reads true, they remove it by ContainerIdx and run the optional callback. This class's
 * IsAnimation is true while any container is still tracked and no scene load is flagged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UniRx;

/// <summary>
/// @brief  新規ワールドマップのボタンたちの演出を担当するオブジェクト
/// </summary>
public class WorldMapAnimator : MonoBehaviour
{
    public Image                TagImg;
    public WorldMapSwipeCtrl    swipeCtrl;
    
    private List<WorldMapButtonContainer> animationContainer;
    [NonSerialized]
    public bool isAnimation;

    [NonSerialized]
    public bool isSceneLoading;
    
	public void Initialize()
	{
        isSceneLoading = false;
        isAnimation = false;

        TagImg.color               = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // The tag starts transparent at x 640, and WorldMapFirstAnim fades it in while sliding it
        // to x 0 over two seconds.
        TagImg.rectTransform.anchoredPosition = new Vector2(640.0f, 15);

        swipeCtrl.Initialize();

        /// @brief  管理するContainerオブジェクトを全て隠しておく //////////////////////////
        var buttonContainer = WorldMapManager.manager.Creator.ContainerObjs;
        for(int i=0; i<buttonContainer.Count; ++i)
        {
            // 初期化指令
            buttonContainer[i].AnimatorInit(i);
        }
        // Created last, so Initialize must run before IsAnimation or any fade call, since they use
        // this list.
        animationContainer = new List<WorldMapButtonContainer>();
    }

    //-------------------------------------------------------
    //----------   Getter / Setter
    //-------------------------------------------------------
    public bool IsAnimation 
    {
        get 
        {
            return animationContainer.Count != 0 && !isSceneLoading;
        }
    }

    //-------------------------------------------------------
    //----------   メモリ解放用メソッド
    //-------------------------------------------------------
    public void ClearAnimator()
    {
        TagImg.sprite = null;
        TagImg = null;
        swipeCtrl = null;
    }


    // ワールドマップ初回起動時アニメーション
    public void WorldMapFirstAnim()
    {
        TagImg.DOFade(1.0f, 2.0f);
        TagImg.rectTransform.DOAnchorPosX(0.0f, 2.0f).SetEase(Ease.OutQuart);

		this.FadeInAnim( WorldMapManager.manager.Creator.ContainerObjs[0] );
        // FadeInAnim already adds this container, so the list holds it twice. AnimatorOnFinish
        // removes by ContainerIdx, which clears both entries.
        animationContainer.Add( WorldMapManager.manager.Creator.ContainerObjs[0] );

        WorldMapManager.manager.Creator.EventBannerCtrl.Initialize();
    }

    // コンテナをワールドマップに登録するアニメーション
	public void FadeInAnim(WorldMapButtonContainer container, Action onfinish = null)
	{
		this.animationContainer.Add( container );

		container.FadeInContainer();
        // UniRx checks the value every frame, and Take(1) ends the subscription after the first
        // true, so the callback fires once.
        container.ObserveEveryValueChanged(c => c.IsAnimation)
                            .Where(c => c == true ).Take(1).Subscribe(_ => {
                                this.AnimatorOnFinish(container, onfinish);
                            });
    }

    // コンテナ追加ダイアログを閉じるアニメーション
    public void FadeOutAnim(WorldMapButtonContainer container, float posX, Action onfinish = null)
	{
		this.animationContainer.Add( container );

		container.FadeOutContainer(posX);
        container.ObserveEveryValueChanged(c => c.IsAnimation)
                            .Where(c => c == true).Take(1).Subscribe(_ => {
                                this.AnimatorOnFinish(container, onfinish);
                            });
    }

	private void AnimatorOnFinish(WorldMapButtonContainer container, Action callback)
	{
		// Removes every entry with the same ContainerIdx, including duplicates and other objects
		// sharing that index.
		this.animationContainer.RemoveAll(removeContainer => removeContainer.ContainerIdx == container.ContainerIdx );

        if(callback != null)
        {
		    callback();
        }

        Debug.Log("<color=\"green\">WorldMap: AnimatorOnFinish  "+container.ContainerIdx+"</color>");
	}
}
