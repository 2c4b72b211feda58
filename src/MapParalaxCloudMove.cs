/*
 * Moves this UI element along x to follow another RectTransform, trailing it by an offset that
 * grows in step with the followed x and easing toward that target each frame.
 */
using UnityEngine;

public class MapParalaxCloudMove : MonoBehaviour
{

	public GameObject scrollTrans;
	private float destination;

	public float posLag = 2000.0f;

	private float preCloudPos;

	// Use this for initialization
	void Awake ()
	{
		destination = -14219.0f;
		preCloudPos = 0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!scrollTrans)
			return;

		var cameraPosX = scrollTrans.GetComponent<RectTransform> ().anchoredPosition.x;
		var cloudPosX = this.GetComponent<RectTransform> ().anchoredPosition.x;

		// Skips the frame when the followed x already equals the last written cloud x plus the
		// current offset.
		if (Mathf.Abs (cameraPosX - (preCloudPos + posLag * (cameraPosX / destination))) < 1e-10)
			return;

		// The offset is linear in the followed x: when that x equals destination the cloud trails
		// by the full posLag, and at zero it trails by nothing.
		var city = posLag * (cameraPosX / destination);

		var moveX = Mathf.Lerp (cloudPosX, cameraPosX - city, Time.deltaTime * 10.0f);
		var pos = new Vector2 (moveX, this.GetComponent<RectTransform> ().anchoredPosition.y);
		this.GetComponent<RectTransform> ().anchoredPosition = pos;

		preCloudPos = moveX;
	
	}
}
