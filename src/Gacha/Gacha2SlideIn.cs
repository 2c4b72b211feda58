/*
 * Slides the object from StartPosition to where it was placed in the scene. Each physics step
 * covers SlideInSpeed of the remaining gap, taken from Gacha2Manager on the main camera; for
 * example, 0.15 leaves 85% per step.
 */
using UnityEngine;

namespace Gacha
{
    /// <summary>
    /// 画面外から入ってくるようにするスクリプト
    /// </summary>
    public class Gacha2SlideIn : MonoBehaviour
    {
        public Vector3 StartPosition;                                            //スタート位置を決める
        Vector3 Destination;
        Vector3 Velocity;
        Vector3 ConstVelocity;
        float SetSpeed = 0.15f;

        // Use this for initialization
        void Start()
        {
            SetSpeed = Camera.main.GetComponent<Gacha2Manager>().SlideInSpeed;
            Destination = gameObject.transform.position;
            transform.position = StartPosition;
        }

        void FixedUpdate()
        {
            transform.position = transform.position * (1.0f - SetSpeed) + Destination * SetSpeed;
        }
    }
}
