/*
 * Deletes a V shape around each chosen piece over three waves. The piece itself goes at wave 0,
 * the cells one column to each side and one position further at wave 1, and those two columns and
 * two positions out at wave 2.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomDeleteV : RandomDeleteShape {
		public RandomDeleteV() : base(){}
		public override void Delete(int i, int j){
			// The remainder checks keep the + 2 and + 1 offsets inside the same column, so an arm
			// is dropped near the last positions.
			if(i % Grid.height < Grid.height - 2){
				//左
				if(i - 2 * Grid.height >= 0){
					if(DeletePiece[i - 2 * Grid.height + 2] > 2){
						DeletePiece[i - 2 * Grid.height + 2] = 2;
					}
				}
				//右
				if(i < (Grid.width - 2) * Grid.height){
					if(DeletePiece[i + 2 * Grid.height + 2] > 2){
						DeletePiece[i + 2 * Grid.height + 2] = 2;
					}
				}
			}
			if(i % Grid.height < Grid.height - 1){
				//左
				if(i - Grid.height >= 0){
					if(DeletePiece[i - Grid.height + 1] > 1){
						DeletePiece[i - Grid.height + 1] = 1;
					}
				}
				//右
				if(i < (Grid.width - 1) * Grid.height){
					if(DeletePiece[i + Grid.height + 1] > 1){
						DeletePiece[i + Grid.height + 1] = 1;
					}
				}
			}
			DeletePiece[i] = 0;
		}

		public override int SetParticleTime(){return 3;}
	}
}
