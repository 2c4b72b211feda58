/*
 * Shows the current event points on enable, then checks every frame until both map event images
 * exist and applies them once at native size.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class EventImgSet : MonoBehaviour {
	public Image EventImg_1;
	public Image EventImg_2;

	public Text EventPoint;

	void OnEnable(){

		MapCreator map = MapSceneManager.manager.mapCreator;

		//現在のイベントポイントを表示
		EventPoint.text = map.Map.eventPointCurrent.ToString();

		// Take(1) ends the subscription after the first frame where both images exist. Unity's
		// bool conversion treats null or destroyed sprites as false.
		this.UpdateAsObservable ()
			.Where (_ => (bool)map.EventImg_1 && (bool)map.EventImg_2)
			.Take (1)
			.Subscribe (_ => {

				if (map.EventImg_1 != null) {
					EventImg_1.sprite = map.EventImg_1;
				    EventImg_1.SetNativeSize();
					EventImg_1.gameObject.SetActive (true);
				}

				if (map.EventImg_2 != null) {
					EventImg_2.sprite = map.EventImg_2;
				    EventImg_2.SetNativeSize();
					EventImg_2.gameObject.SetActive (true);
				}

            Debug.Log("Map: Event Img Loaded");

        });



	}
}
