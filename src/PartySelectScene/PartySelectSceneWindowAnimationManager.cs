/*
 * Animates a popup window open and closed using one frame counter that Update advances each frame.
 * openPerform must run first. It sets the scale to 0.5, takes the parent as the backing panel,
 * resets alpha on the panel and on every Image and Text under this object, and starts the counter
 * at 1. closePerform jumps the counter to 201 to run the close sequence. That sequence fades the
 * whole panel tree and ends by deactivating the parent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PartySelectScene
{
	public class PartySelectSceneWindowAnimationManager : MonoBehaviour
	{

		private float defaultalpha = 0.5f;
		private float defaultscale = 0.5f;
		private GameObject panel;
		/// <summary>
		/// Nothing here assigns this, so AlphaInit resets the panel alpha to its default of 0.
		/// </summary>
		private float defaultpanelalpha;
		private int counter;

		private float alphaperframe = 0.25f;
		private float panelalphaperframe = 0.1f;
		private float closealphaperframe = 0.25f;
		private float scaleincreaseperframe = 0.1f;
		private float scaledecreaseperframe = 0.025f;
		private int[] opentimes;
		private int[] closetimes;
		// Use this for initialization
		private void Start ()
		{
			// Opening: window alpha +0.25 on frames 1–4 (0.5 to 1.5), panel alpha +0.1 on frames
			// 1–5, scale +0.1 on frames 1–6 (0.5 to 1.1), then −0.025 on frames 7–10 back to 1.0;
			// frame 11 stops.
			opentimes = new int[]{ 1, 5, 6, 7, 11 };
			// Closing: panel-tree alpha −0.25 on frames 201–210, scale +0.1 on frames 201–202 and
			// −0.025 on frames 203–210 (net 0), then frame 211 stops.
			closetimes = new int[]{ 201, 203, 211 };
		}

		// Update is called once per frame
		private void Update ()
		{
			if (counter >= opentimes [0] && counter < opentimes [1]) {
				AlphaIncrease ();
			}
			if (counter >= opentimes [0] && counter < opentimes [2]) {
				PanelAlphaIncrease ();
			}
			if (counter >= closetimes [0] && counter < closetimes [2]) {
				AlphaDecrease ();
			}
			// Open and close ranges do not overlap, so within one frame at most one of ToBig or
			// ToSmall runs.
			if (counter >= opentimes [0] && counter < opentimes [3] || counter >= closetimes [0] && counter < closetimes [1]) {
				ToBig ();
			} else if (counter >= opentimes [3] && counter < opentimes [4] || counter >= closetimes [1] && counter < closetimes [2]) {
				ToSmall ();
			}
			if (counter == opentimes [4]) {
				counter = 0;
			}
			// Deactivating the parent hides the panel, and this window with it, because the window
			// lives under it.
			if (counter == closetimes [2]) {
				counter = 0;
				transform.parent.gameObject.SetActive (false);
			}
			// A counter of 0 means idle; any other value advances one step per frame.
			if (counter != 0) {
				counter++;
			}
		}

		private void AlphaIncrease ()
		{
			AlphaIncrease (gameObject);
		}

		/// <summary>
		/// Recurses through every child, so nested Images and Texts fade together with the root.
		/// </summary>
		private void AlphaIncrease (GameObject g)
		{
			if (g.GetComponent<Image> () != null) {
				Color s = g.GetComponent<Image> ().color;
				s.a += alphaperframe;
				g.GetComponent<Image> ().color = s;
			}
			if (g.GetComponent<Text> () != null) {
				Color s = g.GetComponent<Text> ().color;
				s.a += alphaperframe;
				g.GetComponent<Text> ().color = s;
			}

			foreach (Transform child in g.transform) {
				AlphaIncrease (child.gameObject);
			}
		}

		private void PanelAlphaIncrease ()
		{
			Color s = panel.GetComponent<Image> ().color;
			s.a += panelalphaperframe;
			panel.GetComponent<Image> ().color = s;
		}

		private void AlphaDecrease ()
		{
			// Fades from the panel down, covering the panel's own Image, this window and every
			// sibling under the panel.
			AlphaDecrease (panel);
		}

		private void AlphaDecrease (GameObject g)
		{
			if (g.GetComponent<Image> () != null) {
				Color s = g.GetComponent<Image> ().color;
				s.a -= closealphaperframe;
				g.GetComponent<Image> ().color = s;
			}
			if (g.GetComponent<Text> () != null) {
				Color s = g.GetComponent<Text> ().color;
				s.a -= closealphaperframe;
				g.GetComponent<Text> ().color = s;
			}
			foreach (Transform child in g.transform) {
				AlphaDecrease (child.gameObject);
			}
		}

		private void AlphaInit ()
		{
			Color s = panel.GetComponent<Image> ().color;
			s.a = defaultpanelalpha;
			panel.GetComponent<Image> ().color = s;
			AlphaInit (gameObject);
		}

		private void AlphaInit (GameObject g)
		{
			if (g.GetComponent<Image> () != null) {
				Color s = g.GetComponent<Image> ().color;
				s.a = defaultalpha;
				g.GetComponent<Image> ().color = s;
			}
			if (g.GetComponent<Text> () != null) {
				Color s = g.GetComponent<Text> ().color;
				s.a = defaultalpha;
				g.GetComponent<Text> ().color = s;
			}
			foreach (Transform child in g.transform) {
				AlphaInit (child.gameObject);
			}
		}

		private void ToBig ()
		{
			Vector3 pos = gameObject.transform.localScale;
			pos.x += scaleincreaseperframe;
			pos.y += scaleincreaseperframe;
			gameObject.transform.localScale = pos;
		}

		private void ToSmall ()
		{
			Vector3 pos = gameObject.transform.localScale;
			pos.x -= scaledecreaseperframe;
			pos.y -= scaledecreaseperframe;
			gameObject.transform.localScale = pos;
		}

		public void openPerform ()
		{
			Vector3 pos = gameObject.transform.localScale;
			pos.x = defaultscale;
			pos.y = defaultscale;
			gameObject.transform.localScale = pos;
			// `panel` is only set here, so closePerform must not run before openPerform.
			panel = transform.parent.gameObject;
			AlphaInit ();
			counter = 1;
		    
		}

		public void closePerform ()
		{
			// A close request while the open sequence is still running is ignored.
			if (counter == 0) {
				counter = closetimes [0];
			}
		
		}

	}
}
