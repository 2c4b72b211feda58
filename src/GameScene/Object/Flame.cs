/*
 * A flame gimmick that steps through three particle stages, one per turn, and then turns into
 * another piece. BeginOfTurn advances the stage counter in sozai[0]. EndOfTurn then either swaps
 * the visible particle to that stage or, from 3 on, starts the Delete coroutine. A hit from a
 * bossfire piece sets kyuuu and moves the flame toward it, which cancels the replacement in
 * Delete. SaveDataFukki reapplies the current stage after a restore.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using System.Collections.Generic;

namespace GameScene.Object
{
	public class Flame : Gimmick
	{
		/// <summary>
		/// Indexed by stage: only myPar[0] starts active and playing, and the others are enabled
		/// one at a time as the stage advances.
		/// </summary>
		ParticleSystem[] myPar = new ParticleSystem[3];

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			Render.sprite = null;
			GameObject fireObj = PieceManager.action.InstantiateParticle (Position, 188, -1f, Animator.transform);
			myPar [0] = fireObj.GetComponent<ParticleSystem> ();

			fireObj = PieceManager.action.InstantiateParticle (Position, 187, -1f, Animator.transform);
			myPar [1] = fireObj.GetComponent<ParticleSystem> ();
			myPar [1].gameObject.SetActive (false);

			fireObj = PieceManager.action.InstantiateParticle (Position, 186, -1f, Animator.transform);
			myPar [2] = fireObj.GetComponent<ParticleSystem> ();
			myPar [2].gameObject.SetActive (false);

			myPar [0].Play ();
			PlaySound (0, 0);
		}

		public override void SaveDataFukki ()
		{
			// Stops the previous stage and plays the current one; for example, sozai[0] = 2 stops
			// myPar[1] and starts myPar[2].
			if (sozai [0] - 1 >= 0) {
				myPar [sozai [0] - 1].Stop ();
				myPar [sozai [0] - 1].gameObject.SetActive (false);
                myPar[sozai[0]].gameObject.SetActive(true);
                myPar [sozai [0]].Play ();
			}
		}

		public override void SkillDelete ()
		{
			PieceManager.action.InstantiateParticle ( Position, 78, -5);
			Container.ScaleAndDestroy (false, false);
		}

		bool kyuuu = false;
		public override void GimmickDamage (Piece gim = null)
		{
			if (!gim || gim.State != PieceManager.PieceState.bossfire) {
				return;
			}
			kyuuu = true;
			Container.MoveAndAction (gim.Position, 0.5f);
		}

        public override void BeginOfTurn()
        {
			sozai[0]++;
        }

        public override void EndOfTurn ()
		{
			// Checked before the swap, so myPar is only indexed with values below 3.
			if (sozai [0] >= 3) {
				Container.runCortian (Delete);
				return;
			}
			if (sozai [0] - 1 >= 0) {
				myPar [sozai [0] - 1].Stop ();
				myPar [sozai [0] - 1].gameObject.SetActive (false);
                myPar[sozai[0]].gameObject.SetActive(true);
                myPar [sozai [0]].Play ();
			}
		}

		private IEnumerator Delete()
		{
			// kyuuu is checked again after the waits because a bossfire hit can arrive while the
			// coroutine is suspended.
			if (kyuuu) {
				yield break;
			}
			PlaySound (0, 1);
			yield return new WaitForSeconds (0.6f);
			PieceManager.action.InstantiateParticle ( Position, 78, -5);

			yield return new WaitForSeconds (0.6f);
			PieceManager.action.InstantiateParticle ( Position, 78, -5);
			if (kyuuu) {
				yield break;
			}

			Container.ChooseClass (Position, PieceDataManager.GetPieceData(74), false, false);
		}

		public override void GimmickAction ()
		{
            if (particle)
            {
                particle.Stop();
            }
			PlaySound (0, 1);
			Container.Delete ();
		}
	}
}
