using UnityEngine;
using UnityEngine.UI;
using multi;
using torretroLib;
using LoadAsset;

public class G_BackgroundChange : MonoBehaviour {
	public Image G_BackgroundImage;
	Sprite NewBackground;
	string G_BackgroundName;
	// Use this for initialization
	void Start () {
		// Reads the background name from the novel data for the current scene.
		G_BackgroundName = SceneDataManager.Instance.NovelData.G_Background;
		NewBackground = AssetBundleFile.GetSprite(G_BackgroundName);
		if (NewBackground != null)
			G_BackgroundImage.sprite = NewBackground;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
