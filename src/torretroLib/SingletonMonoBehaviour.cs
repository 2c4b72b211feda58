/*
 * Finds the scene's T component lazily and caches it in a static field that is separate for each
 * closed generic type, so each derived class has its own instance slot.
 */
using UnityEngine;

namespace torretroLib
{
	/// <summary>
	/// シーンに一つだけ置くMonoBehaviourの基底。Instanceは最初に参照された時にシーンから探す。
	/// Awakeは持たないので、重複の破棄は派生クラスのAwakeで行う。
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				// 破棄済みのインスタンスはnullと等しくなるので、シーン移動後は探し直す
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				return instance;
			}
		}
	}
}
