/*
 * Ice floor cell that adds no behaviour to FixCore's empty defaults.
 */
using UnityEngine;

namespace GameScene.Object
{
    public class IceFloor : FixCore
    {
        public IceFloor()
        {
        }
    }
}
