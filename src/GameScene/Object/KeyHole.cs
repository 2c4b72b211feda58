/*
 * Key hole cell whose setup only moves it to z = -4, keeping x and y, which changes its drawing
 * depth against other board objects.
 */
using UnityEngine;

namespace GameScene.Object
{
    public class KeyHole : FixCore
    {
        /// <summary>
        /// カプセルホール（カギ穴）
        /// </summary>
        public KeyHole()
        {
        }
        
        public override void InitProcess(Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
        {
            Position = new Vector3(Position.x, Position.y, -4);
        }
    }
}
