/*
 * A collector fed by party_sozai pieces. Each feed raises the sozai counter indexed by the piece's
 * acquisition and refreshes the bossChild display. Once sozai[0] and sozai[1] both reach 10, it
 * completes: it sets kansei, shows the finished sprite, reports its target and damages sle pieces.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
	public class PartySugano : Gimmick {

		private bool kansei;
		#region Inherited Function

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			bossChild.Init(this,false);
		}

		public override void Damage(int x, int y)
		{
			// Matches only play a random hit sound; progress comes from GimmickDamage alone.
			int idx = UnityEngine.Random.Range(0, 3);
			PlaySound(0, idx);
		}

		public override void GimmickDamage(Piece gim = null)
		{
			// Only party_sozai pieces feed this piece; a null gim feeds nothing.
			if(!gim || gim.State != PieceManager.PieceState.party_sozai || kansei) return;
			PieceManager.action.InstantiateParticle(Position,Pa[0]);
					
			// An acquisition outside the range of sozai counts nothing but still runs the
			// completion check.
			if (gim.acquisition < sozai.Length)
			{
				sozai[gim.acquisition]++;
			}

			HotelUp();

		}

		void HotelUp()
		{
			bossChild.Damage(Hp,false);

			// Only the first two counters matter, so values of 10 and 9 are not yet complete.
			for (int i = 0; i < 2; i++)
			{
				if (sozai[i] < 10) return;
			}
			
			Debug.LogWarning("party suga sdsad");
			
			
			PieceManager.action.InstantiateParticle(Position,Pa[1]);
			PlaySound(1, 3);
			kansei = true; 
			Render.sprite = mySprites[3];
			Container.CheckTarget(false, Id, true, true);
			PieceManager.action.GimmickDamage(PieceManager.PieceState.sle, Container, 2,Pa[3]);

		}

		#endregion
	}
}
