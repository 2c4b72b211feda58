/*
 * Switches its container between piece data 343 and 344. SkillAction, or a gimmick hit from a
 * cocoa_seki piece, refills Hp to 3, shows sprite 1 and switches to 343. Any other damage lowers
 * Hp. Above zero, that hit plays a particle and sound and spawns a marco. At exactly zero, it
 * plays a sound, shows sprite 0, switches to 344 and still spawns a marco. Below zero, it switches
 * to 344 with no marco.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class CocoaMag : Gimmick
	{
		public CocoaMag()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}

		public override void SkillDelete()
		{
			this.DamageProcess();
		}

		public override void SkillAction()
		{
			this.Hp = 3;
			if (this.Render && this.mySprites.Length > 1)
			{
				this.Render.sprite = this.mySprites[1];
			}
			this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(343), false, false);
		}

		public override void GimmickDamage(Piece gim = null)
		{
			// Unity's bool check on gim sends a null or destroyed source down the normal damage
			// path.
			if (gim && gim.State == PieceManager.PieceState.cocoa_seki)
			{
				PieceManager.action.InstantiateParticle(this.Position, 243, -5f, null);

				this.Hp = 3;
				if (this.Render && this.mySprites.Length > 1)
				{
					this.Render.sprite = this.mySprites[1];
				}

                Debug.Log(this.mySprites[1]);

                this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(343), false, false);
			}
			else
            {
                this.DamageProcess();
            }
        }

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.DamageProcess();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.DamageProcess();
		}

		private void DamageProcess()
		{
			this.Hp--;
			// For example, Hp 1 going to 0 pays out a marco and empties the holder. Hp 0 going to
			// -1 only empties it.
			if (this.Hp == 0)
			{
				this.PlaySound(1, 1);
				this.Render.sprite = this.mySprites[0];
				this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(344), false, false);
			}
			else if (this.Hp < 0)
			{
				this.PlaySound(2, 2);
				this.Render.sprite = this.mySprites[0];
				this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(344), false, false);
				return;
			}
			else
			{
				PieceManager.action.InstantiateParticle(this.Position, 242, -5f, null);
				this.PlaySound(0, 0);
			}
			// Only the positive and zero branches reach this line, because the negative branch
			// returns.
			PieceManager.action.GenerateMarco(this.Position, default(Quaternion), 0, this.Acquisition);
		}
	}
}
