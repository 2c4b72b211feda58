/*
 * Turns the object's Image into a black silhouette of the loaded character and slides it from
 * StartPosition to the spot where it was placed in the scene. Each physics step covers
 * ShadowSlideSpeed of the remaining gap; that speed is read from the Gacha2Manager on the main
 * camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gacha
{
    /// <summary>
    /// 立ち絵の影画像に付けるスクリプト
    /// </summary>
    public class Gacha2ShadowSlideIn : MonoBehaviour
    {
        public Vector3 StartPosition;                                              //スタート位置を決める
        Vector3 Destination;
        float SetSpeed = 0f;
        Image image;

        void Start()
        {
            SetSpeed = Camera.main.GetComponent<Gacha2Manager>().ShadowSlideSpeed;
            image = gameObject.GetComponent<Image>();
            if (Gacha2LoadManager.GetCharacterImage() != null)
            {
                image.sprite = Gacha2LoadManager.GetCharacterImage();
            }
            image.color = new Color(0f, 0f, 0f, 1f);                               //色を黒にして影にする
            Destination = transform.position;
            transform.position = StartPosition;
        }

        void FixedUpdate()
        {
            transform.position = transform.position * (1.0f - SetSpeed) + Destination * SetSpeed;
        }
    }
}
