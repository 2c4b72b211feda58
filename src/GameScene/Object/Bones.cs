/*
 * Runs a bone gimmick with HP from 1 to 3, shown by mySprites[Hp - 1]. Any hit spawns particle 91,
 * lowers HP, sets isDamege, and destroys the bone at 0 HP. BeginOfTurn clears isDamege. If
 * EndOfTurn finds no hit since then, the bone regrows one HP, and going above 3 turns it into
 * piece data 187.
 */
using UnityEngine;
using System;
using GameScene.Manager;

namespace GameScene.Object
{
    /// <summary>
    /// 骨
    /// </summary>
    public class Bones : Gimmick
    {

        bool isDamege;

        string[] audioClipFiles = {
            "bone1_puzzlese",
            "bone2_puzzlese",
            "bone5_puzzlese",
            "bone6_puzzlese"
        };

        public override void InitProcessInside(UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Preloads particle 91 before the first spawn, since every hit and regrowth uses it.
            PieceManager.action.LoadParticle(91);
            PieceManager.action.InstantiateParticle(Position, 91, -5f);
        }

        public override void SkillDamage()
        {
            damageProcess();
        }


        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageProcess();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            damageProcess();
        }

        public override void BeginOfTurn()
        {
            isDamege = false;
        }

        public override void Damage(int matchX, int matchY)
        {
            damageProcess();
        }

        void damageProcess()
        {
            PieceManager.action.InstantiateParticle(Position, 91, -5f);
            isDamege = true;

            // From Hp 2 a hit leaves 1 and shows mySprites[0]. From Hp 1 it reaches 0 and the bone
            // is destroyed.
            Hp -= 1;

            if (Hp <= 0)
            {

                // dead stops a second hit in the same moment from destroying the bone twice.
                if (dead) { return; }
                dead = true;

                Container.ScaleAndDestroy(false, false);
            }
            else
            {
                PlaySound(0, 0);
                setSprite();
                Debug.Log("骨Hp " + Hp);
            }


        }

        public override void EndOfTurn()
        {

            // Regrowth happens only in a turn with no hit. From Hp 3 this gives 4, which
            // changeState turns into another piece.
            if (!isDamege)
            {
                PlaySound(0, 1);
                Hp += 1;

                changeState();
            }

        }

        void setSprite()
        {
            Debug.LogError("SBones Hp" + Hp);
            // HP outside 1 to 3 leaves the sprite unchanged, which keeps the index inside
            // mySprites.
            if (1 <= Hp && Hp <= 3)
            {
                Render.sprite = mySprites[Hp - 1];
            }
        }

        void changeState()
        {
            PlaySound(0, 0);
            if (Hp <= 0)
            {
                PieceManager.action.InstantiateParticle(Position, 91, -5f);
                Container.ScaleAndDestroy(false, false);

            }
            else if (Hp > 3)
            {
                Debug.Log("BONES pos " + Position);
                PieceManager.action.InstantiateParticle(Position, 91, -5f);
                PlaySound(0, 1);
                // Replaces the bone in place with piece data 187.
                Container.ChooseClass(Position, PieceDataManager.GetPieceData(187), false, false);
            }
            else
            {
                setSprite();
            }

        }
    }
}
