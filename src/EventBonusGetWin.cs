/*
 * Builds and shows a reward window from a JSON array of achievements. SetWindow_Active parses each
 * entry into an AchieveInfo. setAchieveElementObj then clones a hidden template row per entry and
 * fills its icon, count and description by reward type. Only after all rows are filled does it
 * open the window and play a sound. SetWindo_InActive plays the close animation and destroys the
 * window once that finishes, and isClose records whether closing was requested.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using multi;
using torretroLib;
using UnityEngine;
using UnityEngine.UI;

public class EventBonusGetWin : MonoBehaviour {
  public WindowAnimation win;

  [Header("達成報酬オブジェクト")]
  public GameObject AchieveIconObj;
  public Transform AchieveBoxTrans;

  public bool isClose;

  AchieveInfo[] info;

  public void SetWindow_Active(JSONNode achieve)
  {
    // The template stays hidden so it never shows as a row; each clone is activated only after it
    // is filled.
    AchieveIconObj.SetActive(false);

    isClose = false;
    // The array is rebuilt on each call. A JSON array with zero entries gives an empty array, and
    // the window opens with no rows.
    info = new AchieveInfo[achieve.Count];
    for(int i = 0; i < achieve.Count; ++i){
      info[i] = new AchieveInfo();
      info[i].Init(achieve[i]);
    }

    gameObject.SetActive(true);
    StartCoroutine(setAchieveElementObj());
  }

  public void SetWindo_InActive(){
    isClose = true;
    // Destroy runs only after the close animation reports completion through closeFinish.
    win.closeFinish.AddListener(() => { Destroy(gameObject);});
    win.WindowCloseAnimation();
  }

  /// <summary>
  /// 達成報酬,アチーブ詳細リストの生成
  /// </summary>
  IEnumerator setAchieveElementObj()
  {
    if (info == null) {
      yield break;
    }

    for(int i = 0; i < info.Length; ++i){
      AchieveInfo achieve = info[i];
      GameObject elementObj = Instantiate(AchieveIconObj);
      elementObj.transform.SetParent(AchieveBoxTrans, false);
      Image img = elementObj.transform.FindChild("Icon").GetComponent<Image>();
      Text num = elementObj.transform.FindChild("Num").GetComponent<Text>();
      Text desc = elementObj.transform.FindChild("Desc").GetComponent<Text>();

      desc.text = achieve.BonusName;
      // Types 1 and 5 load a card icon from a cached bundle and hide the count. Types 2, 3 and 4
      // use built-in icons with BonusCount as text. Any other type keeps the template's icon and
      // count.
      switch (achieve.Type)
      {
        case 1:
        case 5:
          // Awaiting here loads icons one at a time in list order, so the window opens only after
          // every bundle load has finished or failed.
          yield return StartCoroutine(LoadIconSprite(achieve.CardIconName, img));
          num.gameObject.SetActive(false);
          break;
        case 2:
          img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/eviIcon");
          num.text = achieve.BonusCount;
          break;
        case 3:
          img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/crystalIcon");
          num.text = achieve.BonusCount;
          break;
        case 4:
          img.sprite = Resources.Load<Sprite>("Sprite/cardIcon/heartIcon");
          num.text = achieve.BonusCount;
          break;
      }
      elementObj.SetActive(true);
    }

    win.Init();
    win.WindowOpenAnimation();
    GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.special);
  }

  /// <summary>
  /// アイコンスプライトをセット
  /// </summary>
  IEnumerator LoadIconSprite(string fileName, Image img)
  {
    using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + fileName))
    {
      yield return www;

      AssetBundle bundle = www.assetBundle;
      if (bundle != null)
      {
        // If loading fails, the row keeps the template's sprite.
        img.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", fileName));
        bundle.Unload(false);
      }
      else {
        Debug.LogError("AchieveWindow: ");
        print("Fail to Load: " + fileName);
      }
    }
  }
}
