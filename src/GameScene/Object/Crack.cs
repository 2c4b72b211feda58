/*
 * Empty-slab gimmick with no setup; a skill deletion scales its container out and destroys it.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using GameScene.Utility;
	//混乱時に出る空石版
	public class Crack : Gimmick {

		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
		}
		override public void SkillDelete() {
			Container.ScaleAndDestroy();
		}
	}
}
