/*
 * Runs a snow cannon whose health display lives in bossChild. A snow piece hitting it adds to the
 * snowball count instead of damaging it. Any other hit damages it and fires a volley at up to that
 * many random Ready, uncracked pieces, after which the count resets to 2.
 */
using UnityEngine;

using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object{
	public class SnowCannonn : Gimmick{
		int snowball = 2;
		public override void InitProcessInside (UnityEngine.Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			bossChild.Init (this);
			bossChild.SetHp (Hp);
		}
		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}
		public override void Damage (int matchX, int matchY)
		{
			DamageProcess ();
		}
		public override void GimmickDamage (Piece gim = null)
		{
			if (gim && gim.State == PieceManager.PieceState.snow) {
				snowball++;
			} else {
				DamageProcess ();
			}
		}

		void DamageProcess(){
			PlaySound (0, 0);
			bossChild.Damage (Hp);
			CannonOn ();
		}
		public override void BeginOfTurn ()
		{
		}
		public override void EndOfTurn ()
		{
		}
		void CannonOn(){
			int[] p = RandomManager.GetRandom ((Grid.Width * Grid.Height));
			int num = snowball;
			// The count is reset before firing, so the next volley starts from 2 unless snow
			// arrives first.
			snowball = 2;
			// The volley is capped at 10, so 13 stored snowballs still fire only 10 shots.
			if (num > 10) {
				num = 10;
			}
			// Visits cells in the order RandomManager returns; a cell that fails the filter uses
			// up no shot.
			for (int i = 0; i < p.Length; i++) {
				Piece gim = PieceManager.PieceMap [p [i]];
				if (gim && gim.situation == PieceManager.PieceSituation.Ready && gim.state != PieceManager.PieceState.crack) {
					if (gim.State == PieceManager.PieceState.asagiri_snow) {
						PlaySound (1, 1);
					}
					GameObject part = PieceManager.action.InstantiateParticle (Position, 194, -5f, GridManager.create.GetPieceParent);
					part.transform.localPosition = Position;
					ParticleFlyDamage pd = part.GetComponent<ParticleFlyDamage> ();
					pd.Init(gim.Position, gim.pieceId, Container);
					num--;
					if (num <= 0) {
						return;
					}
				}
			}
		}
	}
}
