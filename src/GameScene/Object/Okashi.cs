/*
 * A one-shot pickup: every damage route, including skill deletion and match damage, calls
 * DamageProcess. That turns the piece into a generated item carrying its Acquisition value, plays
 * the donut sound and destroys the piece.
 */
using System;
using GameScene.Manager;
using UnityEngine;
using Object = System.Object;
using Random = UnityEngine.Random;
using GameScene.Utility;

namespace GameScene.Object
{
    public class Okashi : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }
        public override void SkillDelete()
        {
            DamageProcess();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }
        public override void MatchDamage(int x, int y)
        {
            DamageProcess();
        }
        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        private void DamageProcess()
        {
            // The dead flag lets only the first hit generate an item, even if several damage calls
            // arrive before the piece is destroyed.
            if (dead) return;
            dead = true;
            GenerateDonuts();
        }

        private void GenerateDonuts()
        {
            PieceManager.action.GenerateMarco(Position, new Quaternion(), 0, Acquisition);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.donutGet, 1f);
            Container.ScaleAndDestroy();
        }

    }
}
