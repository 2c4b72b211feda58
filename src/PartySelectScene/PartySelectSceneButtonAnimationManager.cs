/*
 * Plays a frame-counted press animation on a UI button. A pointer press starts a counter that
 * Update advances once per frame. On the way the Image is darkened, the scale is squashed and
 * stretched, the colour is restored and the configured Event fires. Start fills the frame schedule
 * and OnEnable resets the scale and counter. While `locked` is set, a press still invokes SetBool
 * but starts no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PartySelectScene
{
	public class PartySelectSceneButtonAnimationManager : MonoBehaviour
	{

		private Color dark = new Color (0.7843f, 0.7843f, 0.7843f, 1f);
		private Color defaultcolor = new Color (1f, 1f, 1f, 1f);

		public UnityEvent Event;
		public UnityEvent SetBool;

		private float scaleperframex = 0.05f;

		private float scaleperframey = 0.05f;

		public bool locked;

		private int[] times;
		private int counter;

		public bool onlyy;

		// Use this for initialization
		private void OnEnable ()
		{
			Vector3 pos = gameObject.transform.localScale;
			pos.x = 1f;
			pos.y = 1f;

			gameObject.transform.localScale = pos;

			counter = 0;
			if (onlyy) {
				// With onlyy the x step is zeroed, so only the y scale moves.
				scaleperframex = 0f;
			}
		}

		private void Start ()
		{
			times = new int[]{ 1, 6, 11, 13, 16, 21 };
		}

		// Update is called once per frame
		private void Update ()
		{
			// Schedule { 1, 6, 11, 13, 16, 21 }: darken on frame 1, restore colour on frame 11,
			// fire Event on frame 13, finish on frame 21.
			if (counter == times [0]) {
				ToDark ();
			}
			if (counter == times [2]) {
				ToDefaultColor ();
			}
			if (counter == times [3]) {
				PerformButton ();
			}
			// Steps of 0.05 per frame: frames 1–5 go fat (x 1.25, y 0.75), frames 6–15 go tall (x
			// 0.75, y 1.25), frames 16–20 go fat again and land back at 1, 1.
			if (counter >= times [0] && counter < times [1] || counter >= times [4] && counter < times [5]) {
				ToFat ();
			} else if (counter >= times [1] && counter < times [4]) {
				ToTall ();
			}
			// After the reset to 0, the counter > 0 check below stops further increments, so the
			// animation idles until the next PointerDown.
			if (counter == times [5]) {
				counter = 0;
			}

			if (counter > 0) {
				counter++;
			}
		}

		public void PointerDown ()
		{
			SetBool.Invoke ();
			if (!locked) {
				// A press while the animation runs (counter not 0) is ignored rather than
				// restarting it.
				if (counter == 0) {
					counter = 1;
				}
			}
		}

		private void ToDark ()
		{
			GetComponent<Image> ().color = dark;
		}

		private void ToDefaultColor ()
		{
			GetComponent<Image> ().color = defaultcolor;
		}

		private void ToTall ()
		{
			Vector3 temp = gameObject.transform.localScale;
			temp.y += scaleperframey;
			temp.x -= scaleperframex;
			gameObject.transform.localScale = temp;
		}

		private void ToFat ()
		{
			Vector3 temp = gameObject.transform.localScale;
			temp.y -= scaleperframey;
			temp.x += scaleperframex;
			gameObject.transform.localScale = temp;
		}


		private void PerformButton ()
		{
			Event.Invoke ();
		}
	}
}
