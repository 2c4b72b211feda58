using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the image pulse between alpha 0.5 and 1, for example 0.5 + |sin 90°| × 0.5 = 1 at 90
/// degrees.
/// </summary>
public class ReadyFlash : MonoBehaviour {

	float angle;
	Image img;


	// Use this for initialization
	void Awake () {
		angle = 0f;
		img = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!img) return;
		// Advances 3 degrees per frame, so the speed depends on frame rate.
		angle += 3f;
		if (angle > 360f) {
			angle = 0f;
		}
		float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
		float alpha = Mathf.Abs(sin*0.5f) + 0.5f;
		Color col = new Color(1,1,1,alpha);
		img.color = col;
	}
}
