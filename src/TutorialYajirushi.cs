/*
 * Bobs an arrow up and down on a sine wave around its starting position, with fixed offsets added
 * on every axis.
 */
using UnityEngine;

public class TutorialYajirushi : MonoBehaviour 
{
    public GameObject Yajirushi;
    public float Amplitude;

    float XPosition;
    float YPosition;
    float NewYPosition;
    float Radius;
    public float RadiusVariate;
    float displacement;
    public float XVariate;
    public float YVariate;
    public float ZVariate;

    void Start()
    {
        XPosition = Yajirushi.transform.position.x;
        YPosition = Yajirushi.transform.position.y;
    }
	void Update () 
    { 
        // The phase advances by RadiusVariate*30 per second, and Amplitude sets the height of the
        // swing; Z is set to ZVariate rather than offset from the start position.
        Radius += RadiusVariate * 30 * Time.deltaTime;
        displacement = Amplitude * Mathf.Sin (Radius);
        NewYPosition = YPosition + displacement + YVariate;
        Yajirushi.transform.position = new Vector3(XPosition + XVariate, NewYPosition, ZVariate);	
    }
}
