/*
 * Endlessly fades the attached Image to 0.4 alpha and back, one second each way.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TapToStart : MonoBehaviour {
    void Start() {
        var img = GetComponent<Image>();
        if(img) {
            img.DOFade(0.4f, 1.0f).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
