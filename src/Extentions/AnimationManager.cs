/*
 * Singleton component whose Awake removes any copy that is not the registered instance; it has no
 * other behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Extentions
{
	public class AnimationManager : torretroLib.SingletonMonoBehaviour<AnimationManager> 
	{
		void Awake()
		{
			if (this != torretroLib.SingletonMonoBehaviour<AnimationManager>.Instance)
			{
				Destroy(this);
				return;
			}
		}
	}
}
