/*
 * Makes the attached Image pulse by fading its alpha from endValue to 1 and back without end,
 * restarting each time the object is enabled.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class flashAnim : MonoBehaviour
{
    public float time = 2.0f;
    public float endValue = 0.2f;

    void Start ()
    {
        FlashAnim();
    }

    void OnEnable ()
    {
        FlashAnim();
    }

    void FlashAnim()
    {
        if (gameObject.activeInHierarchy)
        {
            Image image = GetComponent<Image>();

            if (image != null)
            {
                // Start and OnEnable both run on first activation, so any running tween is killed
                // first to keep two fades from stacking.
                image.DOKill();
                image.color = new Vector4(1, 1, 1, endValue);
                image.DOFade(1, time).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);
            }
        }
    }
}
