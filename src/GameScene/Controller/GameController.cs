/*
 * Registers itself as the static action instance in Awake, then calls Init in Start.
 */
using UnityEngine;

using torretroLib;


namespace GameScene.Controller
{
	public class GameController : CController
	{
		public static GameController action;
		private void Awake()
		{
			action = this;
		}

		void Start()
		{
			Init();
		}
	}
}
