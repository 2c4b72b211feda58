/*
 * A gimmick that adds no behaviour to the Gimmick base.
 */
using UnityEngine;
using GameScene.Manager;
namespace GameScene.Object
{
    public class TetsuBall : Gimmick
    {
    }
}
