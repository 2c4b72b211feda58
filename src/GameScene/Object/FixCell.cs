/*
 * Declares FixCell, a FixCore subclass whose only member is an empty parameterless constructor.
 */
using System;
using UnityEngine;

namespace GameScene.Object
{
    public class FixCell : FixCore
    {
        public FixCell() { }
    }
}
