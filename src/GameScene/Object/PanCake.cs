using System;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
	public class PanCake : Gimmick {

		bool kansei;
		
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Render.sprite = mySprites[0];
		}

		public override void Damage(int x, int y)
		{
			PlaySound(0, 0);
		}
		public override void GimmickDamage(Piece gim = null)
		{
			// Only collected pieces of the target state Tg[0] count, and none count after
			// completion; a null gim counts as none.
			if(!gim || gim.State != (PieceManager.PieceState)Tg[0] || kansei) return;
			PieceManager.action.InstantiateParticle(Position,Pa[0]);
					
			// acquisition chooses which ingredient slot goes up; values outside the array are
			// ignored.
			if (gim.acquisition < sozai.Length)
			{
				sozai[gim.acquisition]++;
			}

			HotelUp();

		}

		void HotelUp()
		{
			for (int i = 0; i < sozai.Length; i++)
			{
				// The cake is finished only once every slot holds at least 2.
				if (sozai[i] < 2) return;
			}

			PieceManager.action.InstantiateParticle(Position,Pa[1]);
			PlaySound(1, 1);
			kansei = true;
			Render.sprite = mySprites[1];
			State = PieceManager.PieceState.hotel_finish;
			Container.CheckTargetDie(true);
		}
	}
}
