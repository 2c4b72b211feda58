/*
 * Wall cell whose SkillDelete spawns particle 39 at its position, then shrinks and deletes its
 * container.
 */
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Wall : FixCore
    {
        public Wall()
        {
        }

        public override void SkillDelete()
        {
            PieceManager.action.InstantiateParticle(Position,39);
            Container.ScaleAndDestroy();
        }
    }
}
