/*
 * Runs a numbered billiard-ball gimmick. Acquisition holds the ball's number and picks its sprite,
 * and sozai[0] == 1 marks the ball as armed. Every damage path calls damageProcess. An unarmed
 * ball only plays a sound. An armed ball finds the ball numbered Acquisition + 1, arms it through
 * GimmickDamage and removes itself. If there is no next ball, the chain ends through
 * CheckTargetDie.
 */
using UnityEngine;
using System;
using GameScene.Manager;
using GameScene.Utility;


namespace GameScene.Object
{
    public class BiliardoBall : Gimmick
    {
        bool search;
        bool initSearch;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            PieceManager.action.LoadParticle(15);
        }

        /// <summary>
        /// Rebuilds Acquisition from whichever sprite is showing. A sprite at index 2 gives ball
        /// number 3.
        /// </summary>
        public override void SaveDataFukki()
        {
            for (int i = 0; i < mySprites.Length; i++)
            {
                if (mySprites[i] != null && Render.sprite != null && Render.sprite == mySprites[i])
                {
                    Acquisition = i + 1;
                }
            }
        }


        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            damageProcess();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            RenderSprite();
            // A hit coming from another billiard ball arms this ball instead of damaging it.
            if (gim&&gim.state == PieceManager.PieceState.biliardo_ball)
            {

                sozai[0] = 1;

            }
            else
            {
                damageProcess();
            }
            // Ball number 1 is armed after any gimmick hit, so it can start the chain.
            if (Acquisition == 1)
            {
                sozai[0] = 1;
            }
        }

        public override void Action() {
            // search limits FindBall to one call, made after the map has been created.
            if (search == false && GridManager.mapCreate)
            {
                search = true;
                PieceManager.action.FindBall();
            }
                
        }

        public override void SkillAction()
        {
            damageProcess();
        }

        public void RenderSprite()
        {
            // Clamps the number to at most 9, so the index into mySprites stays between 0 and 8. A
            // value of 0 or less leaves the sprite unchanged.
            if(Acquisition > 9)
            {
                Acquisition = 9;
            }
            if (Acquisition > 0)
            {
                Render.sprite = mySprites[Acquisition-1];
            }

        }

        public override void BeginOfTurn()
        {
            
        }

        void damageProcess()
        {
            if (sozai[0] == 1)
            {
                // dead stops the same ball from advancing the chain twice.
                if (dead) { return; }
                dead = true;
                PieceManager.action.InstantiateParticle(Position, 39, -5f);
                Increment();

                sozai[0] = 0;
            }else
            {
                PlaySound(0, 2);
            }
        }

        void Increment()
        {

            // Scans all 81 cells of PieceMap for the ball whose number is one higher. Ball 3 looks
            // for acquisition 4.
            for (int j = 0; j < 81; j++)
            {
                var bil = PieceManager.PieceMap[j];
                if (bil && bil.state == PieceManager.PieceState.biliardo_ball && bil.acquisition == Acquisition+1)
                {
                    

                    PlaySound(1, 0);
                    bil.GimmickDamage(Container);
                    // Removal happens only after the next ball has been armed.
                    Container.ScaleAndDestroy(false, false);

                    return;
                }
            }
            PlaySound(2, 1);
            Container.CheckTargetDie(false,0);
        }
    }
}
