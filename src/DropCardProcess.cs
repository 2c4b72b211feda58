/*
 * Plays a card-reveal sequence. First a curtain fades in, and an opening-animation prefab and a
 * particle object are spawned. Then each distinct card is loaded from a cached asset bundle, shown
 * with a bouncing overlay image, and held until the mouse button is pressed. Finally the spawned
 * objects are removed, and the curtain fades out and is deactivated. SetUpDropProcess drives the
 * sequence and runs CardOpen once per card in order; CardOpen awaits setCardSprite before
 * animating. GetImg's scale tween is shared: CardOpen kills and restarts it for every card, and
 * boyoyon chains the endless pulse onto it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using multi;
using torretroLib;

public class DropCardProcess : MonoBehaviour {
  private const string openAnimName = "dropopen_anim";
  public WindowAnimation Card;
  public Image Curtain;
  public GameObject particle;
  public Image GetImg;
  private WaitForSeconds oneWait = new WaitForSeconds(1f);
  private WaitForSeconds halfWait = new WaitForSeconds(0.5f);

  void Awake()
  {
  }

  /// <summary>
  /// カードのオープン演出セットアップ
  /// </summary>
  /// <param name="cardName">開封するカードの名前リスト</param>
  /// <returns>The drop process.</returns>
  public IEnumerator SetUpDropProcess(List<string> cardName)
  {
    // Returning before anything is activated means an empty list leaves the view untouched.
    if (cardName.Count == 0) yield break;

    gameObject.SetActive(true);
    Card.gameObject.SetActive(false);
    // The curtain starts fully transparent so the later fade to 0.7 alpha begins from invisible.
    Curtain.color = new Color(1, 1, 1, 0);
    Curtain.gameObject.SetActive(true);

    List<string> cards = new List<string>();
    for (int i = 0; i < cardName.Count; i++)
    {
      GetImg.gameObject.SetActive(false);
      // Names are mapped by replacing "icons" with "card" and deduplicated. For example,
      // "a_icons", "a_icons", "b_icons" opens two cards, "a_card" then "b_card", in first-seen
      // order.
      if (!cards.Contains(cardName[i].Replace("icons", "card")))
      { cards.Add(cardName[i].Replace("icons", "card")); }
    }

    // The fade takes one second, matching the oneWait that follows, so the drop sound starts once
    // the curtain reaches 0.7 alpha.
    Curtain.DOFade(0.7f, 1f);
    yield return oneWait;
    GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.card_drop_se1, 1f);
    GameObject openAnimObj = Instantiate(Resources.Load<GameObject>(openAnimName));
    openAnimObj.transform.SetParent(transform, false);
    GameObject obj = Instantiate(particle);
    obj.transform.SetParent(transform, false);
    yield return halfWait;

    for (int i = 0; i < cards.Count; i++)
    {
        // Each card's coroutine is awaited, so cards open strictly one after another, and the next
        // starts only after the previous one received a mouse press.
        yield return StartCoroutine(CardOpen(cards[i]));
    }

    DestroyImmediate(openAnimObj);
    DestroyImmediate(obj);
    // The looping tween on GetImg's transform is killed before the image is destroyed, and GetImg
    // cannot be used again after this, so each instance runs this only once.
    DOTween.Kill(GetImg.gameObject.transform);
    DestroyImmediate(GetImg);
    // end deactivates the curtain when this one-second fade completes; the matching wait lets a
    // caller yielding on this coroutine resume at about that time.
    Curtain.DOFade(0f, 1f).OnComplete(end);
    yield return oneWait;
  }

  private IEnumerator CardOpen(string fileName)
  {
    // The sprite is loaded and sized before the open animation, so the card window opens already
    // showing the new image.
    yield return StartCoroutine(setCardSprite(fileName, Card.GetComponent<Image>()));
    DOTween.Kill(GetImg.gameObject.transform);
    // After any pulse from the previous card is killed, the scale is reset to 3. An elastic ease
    // then shrinks it to 1 over 2 seconds, and on completion boyoyon starts the pulse.
    GetImg.gameObject.transform.localScale = new Vector2(3, 3);
    GetImg.gameObject.SetActive(true);
    GetImg.gameObject.transform.DOScale(Vector3.one, 2).SetEase(Ease.OutElastic).OnComplete(boyoyon);

    Card.Init();
    Card.WindowOpenAnimation();
    // Together these waits ignore input for 2.5 seconds, so a click cannot close the card as soon
    // as it appears.
    yield return oneWait;
    yield return oneWait;
    yield return halfWait;
    while (true)
    {
      // GetMouseButton is true on every frame the button is held, not only the press frame; the
      // loop polls once per frame.
      if (Input.GetMouseButton(0))
      {
        break;
      }
      yield return null;
    }
    Card.GetComponent<WindowAnimation>().WindowCloseAnimation();
  }

  private void boyoyon()
  {
    // A loop count of -1 with Yoyo swings the scale between 1 and 1.1, one second each way, until
    // the tween is killed.
    GetImg.gameObject.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 1).SetEase(Ease.InQuart).SetLoops(-1, LoopType.Yoyo);
  }

  /// <summary>
  /// カードスプライトをセット
  /// </summary>
  /// <param name="filename">File name.</param>
  /// <param name="img">Image.</param>
  IEnumerator setCardSprite(string filename, Image img)
  {
    // The bundle file is the cache path plus the card name, and the sprite inside is looked up as
    // that name plus ".png".
    using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
    {
      yield return www;

      AssetBundle bundle = www.assetBundle;
      if (bundle != null)
      {
        img.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", filename));
        img.SetNativeSize();
        // Unload(false) releases the bundle but keeps the already-loaded sprite usable by the
        // Image.
        bundle.Unload(false);
      }
      else {
        Debug.LogError("DropCardProcess:");
        print("Fail to Load: " + filename);
      }
    }
  }
  /// <summary>
  /// カードオープンアニメーションをセット
  /// </summary>
  /// <param name="filename">File name.</param>
  IEnumerator getOpenAnim(string filename)
  {
    using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + filename))
    {
      yield return www;

      AssetBundle bundle = www.assetBundle;
      if (bundle != null)
      {
        bundle.Unload(false);
      }
      else {
        Debug.LogError("DropCardProcess:");
        print("Fail to Load: " + filename);
      }
    }
  }

  /// <summary>
  /// This is the completion callback of the closing curtain fade.
  /// </summary>
  private void end()
  {
    Curtain.gameObject.SetActive(false);
  }
}
