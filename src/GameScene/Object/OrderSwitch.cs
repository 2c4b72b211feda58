/*
 * Switches that light up one after another. A lit switch (sozai[0] is 1) reacts to damage by
 * finishing itself, lighting a numSwitch piece taken from GetRandomPiece and lowering this piece's
 * clear target. Lighting goes through AnimCallFunc(77), which plays SwitchFade; the clip's
 * callback AnimCallBack then sets sozai[0] and the lit sprite. Unlit switches ignore every kind of
 * damage.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class OrderSwitch : Gimmick
    {
        /// <summary>
        /// Static, so every instance shares it. Each InitProcessInside resets it, and the first
        /// BeginOfTurn of any switch after that calls FindSwitch once for all of them.
        /// </summary>
        private static bool search = false;
        
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            search = false;
            Animation.AddClip(PieceManager.GetAnimationClip("SwitchFade"),"SwitchFade");
            
            PieceManager.action.LoadParticle(53);
        }

        public override void SaveDataFukki()
        {
            // Rebuilds the lit flag from the sprite shown, since the lit state is kept in both.
            if (Render.sprite == mySprites[1])
            {
                sozai[0] = 1;
            }
            else
            {
                sozai[0] = 0;
            }
        }
        public override void SkillAction()
        {
            damageProcess();
        }
        
        public override void GimmickDamage(Piece gim = null)
        {
            damageProcess();
        }
        

        public void SetSwitchActive()
        {
            Animation.Play("SwitchFade");
        }

        public override void AnimCallBack()
        {
            sozai[0] = 1;
            Render.sprite = mySprites[1];
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 77) Active();
        }

        private void Active()
        {
            SetSwitchActive();
        }


        #region Battle

        public override void BeginOfTurn()
        {
            if (!search)
            {
                search = true;                 
                PieceManager.action.FindSwitch();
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
        
        private void damageProcess()
        {
            // Unlit or already finished switches ignore the hit.
            if (sozai[0] == 1 && !dead)
            {
                dead = true;
                State = PieceManager.PieceState.hotel_finish;
                PlaySound(0, 0);
                PlaySound(1, 1);
                Render.sprite = mySprites[2];

                Increment();
                IncreaseTarget();
                sozai[0] = 0;
            }
        }


        private void Increment()
        {
            var targets = PieceManager.GetRandomPiece(PieceManager.PieceState.numSwitch);
            if (targets.Count > 0)
            {
                // Only the first piece in the list is lit; an empty list lights nothing.
                if ((bool) targets[0])
                {
                    targets[0].theOne.AnimCallFunc(77);
                }
            }
        }

        private void IncreaseTarget()
        {
            // Target counts change only under the PIECE clear type, and only the first entry whose
            // targetID equals this piece's Id loses one.
            if (GameManager.ClearType.PIECE != GameManager.action._clearType)
                return;

            for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
            {
                if (Id == GameManager.action.TargetScores[i].targetID)
                {
                    GameManager.action.TargetScores[i].SubstructVal(1);
                    break;
                }
            }
        }

        #endregion
    }
}
