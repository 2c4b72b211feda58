/*
 * An oil gimmick that spreads. Each hit costs one HP, and while no skill wait is active a hit also
 * starts OilUp, which after 1.5 s asks PieceManager to generate oil from this cell. sozai[4] holds
 * a wait set by SkillWait, which greys the sprite; BeginOfTurn counts it down and restores the
 * colour when it reaches zero. Situation Moving works as a busy flag: during the fade-in and
 * during OilUp's delay, a further hit does not start another spread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Oil : Gimmick
    {
        #region Inherited Function

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.runCortian(init_coroutine);
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(11);
            Animator.SetTrigger("FeedIn");
            // Stays Moving until init_coroutine marks it Ready about 0.45 s later.
            Situation = PieceManager.PieceSituation.Moving;
            PieceManager.action.InstantiateParticle(Position,Pa[0]);
        }

        public override void SaveDataFukki()
        {
        }

        public override void SkillDelete()
        {
            Debug.Log("Skill Damage ,be Deleted");
            // Skill deletion removes the piece at once, without touching HP or the dead flag.
            Container.ScaleAndDestroy();
        }
        
        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Render.color = new Color(0.5f, 0.5f, 0.5f);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock, 1f);
            Debug.Log("oil Wait" + sozai[4]);
        }

        public override void Damage(int matchX, int matchY)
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

        public override void BeginOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0)
                    sozai[4] = 0;

                // The colour comes back only on the turn the wait reaches zero.
                if (sozai[4] != 0) return;
                Render.color = new Color(255, 255, 255, 255);
            }
        }

        public override void EndOfTurn()
        {
        }

        #endregion

        private void DamageProcess()
        {
            Debug.Log("OilDamage :" + Hp);
            Hp--;

            if (Hp <= 0)
            {
                // Keeps the fade-out and Delete from running twice.
                if (dead)
                    return;

                dead = true;
                Animator.SetTrigger("FeedOut");
                Delete();
                return;
            }
            else
            {
                PieceManager.action.InstantiateParticle(Position,Pa[1]);
                // With 3 HP, the first hit leaves 2 and spreads. The second leaves 1 and swaps to
                // the worn sprite after 0.3 s. The third deletes the piece.
                if (Hp == 1) Container.runCortian(ChangeSprite);
            }


            // While a skill wait is active, hits still cost HP but neither spread the oil nor play
            // the hit sound.
            if (sozai[4] > 0) return;
            Debug.Log("oil dame" + sozai[4]);
            if (Situation != PieceManager.PieceSituation.Moving)
                Container.runCortian(OilUp);

            PlaySound(0, 2);
        }
        private IEnumerator ChangeSprite()
        {
            yield return new WaitForSeconds(0.3f);
            Render.sprite = mySprites[1];
        }

        private IEnumerator OilUp()
        {
            Situation = PieceManager.PieceSituation.Moving;

            yield return new WaitForSeconds(1.5f);
            PieceManager.action.OilGenerate(LastPos, Id);

            if (Situation == PieceManager.PieceSituation.Moving)
                Situation = PieceManager.PieceSituation.Ready;
        }

        private IEnumerator init_coroutine()
        {
            yield return new WaitForSeconds(0.15f);
            yield return new WaitForSeconds(0.3f);
            if (Situation == PieceManager.PieceSituation.Moving)
                Situation = PieceManager.PieceSituation.Ready;
            // No spawn sound is played while PuzzleScore is zero.
            if (GameManager.action.PuzzleScore == 0)
                yield break;
            PlaySound(0, 0);
        }

        private void Delete()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[1]);
            PlaySound(0, 3);
            Container.ScaleAndDestroy();
        }
    }
}
