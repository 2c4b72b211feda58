/*
 * Gallery window for the selected scenario. Open builds one tile per still for each story, showing
 * the still for read stories and a placeholder for unread ones. It then loads the character and
 * background sprites from asset bundles in the cache and sets the title. Close destroys the tiles
 * and makes the story window's buttons interactive again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using multi;
using torretroLib;
using LoadAsset;

namespace SubStorySelectScene
{
public class GalleryWindowCtrl : WindowCtrl
{

  [SerializeField]
  private StoryInfosData storyInfosData_;    // ギャラリーの情報（スチル）

  [SerializeField]
  private RectTransform prefab;      // プレハブデータを格納
  [SerializeField]
  private RectTransform BoxOfPrefab;      // プレハブデータを格納
  [SerializeField]
  private Image mBgImage;
  [SerializeField]
  private Text mTitleText;
  [SerializeField]
  private Image mCharaImage;
  [SerializeField]
  private Image mYajirusiUpImage;
  [SerializeField]
  private Image mYajirusiDownImage;
  [SerializeField]
  private Sprite mStillNone;

  /// <summary>
  /// Tiles created by CreateStill; Close destroys them and clears the list, so the next Open starts
  /// empty.
  /// </summary>
  private List<RectTransform> rectList = new List<RectTransform>();
  /// <summary>
  /// Counts only tiles for read stories; this count decides whether the scroll arrows are shown.
  /// </summary>
  private int activeCount;                    // 本編が読んだ人数
  private Image stillImage;

  enum SpriteType
  {
    galleryChara,
    galleryTitle,
    galleryBackground,
  }

  public override int id {
    get {
      return (int)WindowsManager.WindowsID.GalleryWindow;
    }
  }

  public void OnTapBack ()
  {
    WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.GalleryWindow].Close ();
  }

  public override void Open ()
  {       // WindowsManager::openWindowが呼ばれた時動く

    makeStills (storyInfosData_.Infos);   // スチルを作成

    // The scenario comes from the currently selected scenario button, which is looked up once for
    // each of the three setters.
    setCharacter (SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton> ().MScenarioInfo);
    setBackGround (SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton> ().MScenarioInfo);
    setTitle (SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton> ().MScenarioInfo);

    // The character and background load in coroutines and may finish after Open returns; the title
    // is set at once.
    base.Open ();
  }

  public override void Close ()
  {
    // Clearing the list after destroying the tiles keeps a later Close from destroying them again.
    base.Close ();
    for (int i = 0; i < rectList.Count; i++) {
      Destroy (rectList[i].gameObject);
    }
    rectList.Clear ();

    // Makes the story window's buttons interactive again when the gallery closes.
    StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.StoryWindow] as StoryWindowCtrl;
    storyWindowCtrl.setInteractive (true);
  }

  // スチル画像を作る関数
  private void makeStills (List<StoryInfo> storyList)
  {
    // Reset on each Open; with 7 read stills both arrows are shown, and with 6 or fewer both are
    // hidden.
    activeCount = 0;         // 本編に何話目が読んだか + おまけで読まれてる数

    for (int i = 0; i < storyList.Count; i++) {   // storylist.count回回す   = 物語の枚数
      CreateStill (storyList[i]);                 // 物語の数だけCreatestillする
    }
		// 多かったら矢印を表示、少なかったらを削除
		if (activeCount > 6) {
			mYajirusiUpImage.enabled = true;
			mYajirusiDownImage.enabled = true;
		} else {
			mYajirusiUpImage.enabled = false;
			mYajirusiDownImage.enabled = false;
		}
  }

  // 物語のリストを一つ入れるたびにこっち来る
  private void CreateStill (StoryInfo storyInfo)
  {
    // Stories with IsStill equal to 0 add no tiles.
    if (storyInfo.IsStill == 0) {             // 物語のスチルを使ってるかどうか
      return;                                 // 使ってなかったらreturnしてEmethodの終わり
    }

    //------------ ここから

    int indexOfStillFiles = 0;    // スチルをめくるためのカウント
    // The do-while makes one tile per entry in StillFiles, and at least one tile even if the array
    // is empty.
    int countOfStillFiles = storyInfo.StillFiles.Length;      // スチルの数を取る

    do {        // ここから下は物語のスチルの枚数回回る
      // プレハブをインスタンス化
      RectTransform rectTransformInstance = Instantiate (prefab) as RectTransform;

      // プレハブの中身を描画
      rectTransformInstance.SetParent (BoxOfPrefab);
      rectTransformInstance.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

      this.rectList.Add (rectTransformInstance);


      // プレハブの中の画像を取ってくる
      this.stillImage = rectTransformInstance.gameObject.GetComponent<Image> ();

      // 物語を読んでいるか読んでいないかでボタンのFrameとか変わるよ
      if (storyInfo.IsRead != 0) {
        // プレハブの中の画像に設定する
        Debug.Log ("StillFile: " + storyInfo.StillFiles[indexOfStillFiles]);
        // For a read story the tile shows its own still, turns its frame on and counts toward
        // activeCount.
        this.stillImage.sprite = ResourceManager.Still (storyInfo.StillFiles[indexOfStillFiles]);
        rectTransformInstance.GetComponent<StillButton> ().SetActiveFrame (true);
        activeCount++;
      } else {
        // For an unread story the tile is disabled and shows the mStillNone placeholder.
        rectTransformInstance.GetComponent<Button> ().interactable = false;
        this.stillImage.sprite = mStillNone;
      }

      indexOfStillFiles++;
    } while (indexOfStillFiles < countOfStillFiles);
  }

  IEnumerator setGalleryResource (string file, SpriteType type) {
    using (WWW www = new WWW ("file://" + SceneDataManager.Instance.GameData.CachePath + file)) {
      yield return www;

      AssetBundle bundle = www.assetBundle;

      if (bundle != null) {
        // galleryTitle has no case here, so loading with that type assigns nothing.
        switch (type) {
          case SpriteType.galleryChara:
            mCharaImage.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
            break;
          case SpriteType.galleryBackground:
            mBgImage.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
            break;
        }

        // Unload(false) frees the bundle but keeps the sprite just loaded, so the image keeps
        // showing it.
        bundle.Unload(false);
      } else {
        Debug.LogError("GalleryWindowCtrl: ");
        print ("Fail to Load: " + file);
      }

    }
  }

  // ギャラリーのキャラの画像を設定する関数
  private void setCharacter (ScenarioInfo scenarioInfo)
  {
    StartCoroutine (setGalleryResource(scenarioInfo.GalleryCharacter, SpriteType.galleryChara));
  }

	// ギャラリータイトルのテキスト
	private void setTitle(ScenarioInfo scenarioInfo) {
		this.mTitleText.text = scenarioInfo.TitleJpn;
	}

	// ギャラリー背景を設定する関数
  private void setBackGround(ScenarioInfo scenarioInfo) {
    StartCoroutine (setGalleryResource(scenarioInfo.BackgroundFile, SpriteType.galleryBackground));
	}

  public void setInteractive (bool b)
  {
    int count = 0;
    List<Button> buttons = new List<Button> ();
    // Every Button collected under this window gets the same state, including tiles that
    // CreateStill made non-interactable.
    transform.GetComponentsInChildren<Button> (buttons);
    foreach (Button button in buttons) {
      button.interactable = b;
      count ++;
    }
    Debug.Log ("gallery button foreach num = " + count);
  }
}
}
