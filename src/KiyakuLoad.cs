/*
 * Shows a text asset in a popup window. Awake copies kiyakuText into the kiyaku Text once, and the
 * open and close methods drive the WindowAnimation, playing a sound on open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class KiyakuLoad : MonoBehaviour {
    [SerializeField]
    public TextAsset    kiyakuText;

    [SerializeField]
    public Text         kiyaku;

    [SerializeField]
    public AudioPlayer  audi;

    [SerializeField]
    public WindowAnimation win;
    
    void Awake() {
        kiyaku.text = kiyakuText.ToString();
    }

    public void OnKiyakuDisplay() {
        this.gameObject.SetActive(true);
        win.Init();
        win.WindowOpenAnimation();
        audi.AudioPlay();
    }

    public void OnKiyakuClose() {
        win.WindowCloseAnimation();
    }
}
