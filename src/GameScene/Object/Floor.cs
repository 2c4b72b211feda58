/*
 * A gimmick with no behavior of its own beyond its Gimmick base.
 */
using UnityEngine;
using GameScene.Utility;

using GameScene.Manager;







namespace GameScene.Object
{
	public class Floor : Gimmick
	{
	}
}
