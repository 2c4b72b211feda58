using UnityEngine;

namespace GameScene.Object
{
	/// <summary>
	/// On a particle prefab: removes the particle object once it has played. A gimmick that keeps
	/// the particle on itself sets noActive, and then the object stays.
	/// </summary>
	public class PieceEvocation : MonoBehaviour
	{
		public bool noActive;

		//再生時間(秒)
		public float lifeTime = 2f;

		private float elapsed;

		void Update()
		{
			if (noActive)
			{
				return;
			}
			elapsed += Time.deltaTime;
			if (elapsed >= lifeTime)
			{
				Destroy(gameObject);
			}
		}
	}
}
