/*
 * Deletes a cross through each chosen piece: the cell at the same i % Grid.height in every column,
 * plus every cell of its own column. Each cell keeps the earliest wave it is given.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomDeleteCross : RandomDeleteShape {
		public RandomDeleteCross() : base(){}
		public override void Delete(int i,int l){
			// With height 9 and i = 20, column is 2 and row is 2, so cell 20 ends up at wave
			// min(2, 6) = 2.
			int column = i % Grid.height;
			for(int j = 0;j < Grid.width;j ++){
				if(DeletePiece[column + j * Grid.height] > j){
					DeletePiece[column + j * Grid.height] = j;
				}
			}

			int row = i / Grid.height;
			for(int j = 0;j < Grid.height;j ++){
				if(DeletePiece[row * Grid.height + j] > Grid.height - j - 1){
					DeletePiece[row * Grid.height + j] = Grid.height - j - 1;
				}
			}
		}

		public override int SetParticleTime(){
			return Grid.width <= Grid.height ? Grid.height : Grid.width;
		}
	}
}
