/*
 * Sizes the grid cells in Start so that three columns and two rows fill the view rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
public class StillSizeFitter : MonoBehaviour {

  [SerializeField]
  private RectTransform mViewRectTransform;

    private GridLayoutGroup mGridLayoutGroup;

	// Use this for initialization
	void Start () {
		this.mGridLayoutGroup = GetComponent<GridLayoutGroup> ();

		// Width 960 with padding 20+20 and spacing 10 gives (960 - 60) / 3 = 300; height 640 with
		// top padding 20 and spacing 10 gives (640 - 40) / 2 = 300.
		this.mGridLayoutGroup.cellSize = new Vector2 (
			(this.mViewRectTransform.rect.width - (this.mGridLayoutGroup.spacing.x * (2.0f) + this.mGridLayoutGroup.padding.left + this.mGridLayoutGroup.padding.right )) / 3.0f, // X
			(this.mViewRectTransform.rect.height - (this.mGridLayoutGroup.padding.top + this.mGridLayoutGroup.spacing.y * (2.0f))) / 2.0f);  // Y

		Debug.Log (this.mGridLayoutGroup.cellSize, this);
	}
}
}
