/*
 * Gallery tile button: when tapped, it copies its sprite into the full-size viewer's image, locks
 * the gallery's buttons and opens the viewer window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
public class StillButton : MonoBehaviour
{

  private Image mFrontImage;
  private Button mButton;
  private Image mImage;
  [SerializeField]
  private Image mFrameImage;

  // Use this for initialization
  void Start ()
  {
    // Start reads the viewer's image from CtrlDic, so the viewer window must be in CtrlDic by this
    // point.
    this.mFrontImage = ((FrontImageWindowCtrl) WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.FrontImageWindow]).mFrontImage;

    this.mButton = GetComponent<Button> ();
    this.mImage = GetComponent<Image> ();

    this.mButton.onClick.AddListener (OnTap);
  }

  public void SetActiveFrame (bool isOn)
  {
    this.mFrameImage.enabled = isOn;
  }

  private void OnTap () {
    Debug.Log (this.mImage.sprite.name, this);

    // Still絵を読んでいなかったら画面を飛ばす
    if (this.mImage.sprite.name == "imgNone") {
      return;
    }

    // The viewer is given the same Sprite object before the gallery is locked and the viewer is
    // opened.
    this.mFrontImage.sprite = this.mImage.sprite;

    ((GalleryWindowCtrl) WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.GalleryWindow]).setInteractive (false);
    WindowsManager.Instance.CtrlDic[(int)WindowsManager.WindowsID.FrontImageWindow].Open ();
  }
}

}
