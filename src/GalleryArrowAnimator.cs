/*
 * Moves an arrow's vertical position away from its start position in a repeating sawtooth loop.
 */
using UnityEngine;

public class GalleryArrowAnimator : MonoBehaviour {
	public Transform target;
	public ArrowType type;
	public float speed;	// 移動速度
	public int distance;	// 移動距離

	private Vector3 initLocalPos;	// 移動対象の初期ローカル座標

	public enum ArrowType {
		UPPER,
		DOWNER
	}

	void Start () {
		initLocalPos = target.localPosition;
	}

	void Update () {
		// 一定のスピード、距離で移動しつづける
		float e = Mathf.Repeat (speed * Time.time, distance);
		// e wraps at distance: speed 2 and distance 10 give e = 4 at 2 s and 0 at 5 s; DOWNER adds
		// e to the start height, UPPER subtracts it.
		if( type == ArrowType.DOWNER) {
			target.localPosition = new Vector3 (target.localPosition.x, (initLocalPos.y + e), target.localPosition.z);
		}else{
			target.localPosition = new Vector3 (target.localPosition.x, (initLocalPos.y - e), target.localPosition.z);
		}
	}
}
