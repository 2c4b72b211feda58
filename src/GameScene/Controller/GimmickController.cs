/*
 * Exposes itself through the static gimmickCon field, set in Awake; Update does nothing.
 */
using UnityEngine;

using torretroLib;


namespace GameScene.Controller
{
	public class GimmickController : MonoBehaviour
	{
		public static GimmickController gimmickCon;
		private void Awake()
		{
			gimmickCon = this;
		}

		void Update()
		{
		}
	}
}
