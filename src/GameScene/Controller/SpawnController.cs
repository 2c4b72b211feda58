/*
 * Publishes itself in the static action field during Awake, and Start does nothing.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Controller 
{
	public class SpawnController : CController
	{
		public static SpawnController action;

		void Awake()
		{
			SpawnController.action = this;
		}

		// Use this for initialization
		void Start () {

		}

	}
}
