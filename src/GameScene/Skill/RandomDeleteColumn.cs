/*
 * Clears up to num whole columns that each hold at least one deletable piece. Each column empties
 * in waves from its last row back to row 0. Action swaps the base class's cell-based pick for a
 * column-based one, then builds the wave lists and calls Act just as the base does.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill {
	public class RandomDeleteColumn : RandomDeleteShape {

		public RandomDeleteColumn() : base(){}

		public override void Action(int num){
			int[] DeleteMemory = new int[num];
			int rnd;
			// Holds column numbers, not cell indices, so count can never exceed Grid.width.
			int[] PieceMemory = new int[Grid.width];
			int count = 0;
			

			DeletePiece = new int[Grid.width * Grid.height];

			ParticleTime = SetParticleTime ();
			//消されるピースがある列を記録
			for(int column = 0;column < Grid.width;column++){
				for(int row = 0;row < Grid.height;row++){
					if(PieceManager.PieceMap[column * Grid.height + row] != null && checktype(PieceManager.PieceMap[column * Grid.height + row].State)){
						PieceMemory[count] = column;
						count ++;
						// One deletable piece is enough to qualify a column, so the scan of its
						// rows stops here.
						break;
					}
				}
			}

			for(int j = 0;j < Grid.width * Grid.height;j ++){
				DeletePiece[j] = ParticleTime;
			}
			if(count == 0 || num == 0){
				//消える数が0の場合
				FinishSkill ();
				return;
			}else if(count <= num){
				//消える数が規定数に満たない場合
				for(int i = 0;i < count;i ++){
					Delete (PieceMemory[i],i);
				}
			}else{
				//ランダムで決定する
				for(int i = 0;i < num;){
					rnd = UnityEngine.Random.Range(0, count);
					if(!check(DeleteMemory,rnd,i)){
						continue;
					}
					Delete (PieceMemory [rnd],rnd);
					DeleteMemory [i] = rnd;
					i++;
				}
			}

			// Two passes per wave: the first counts the matching cells to size xs[i], and the
			// second fills it in ascending cell order.
			xs = new int[ParticleTime][];

			for(int i = 0; i < ParticleTime; i++){
				int j = 0;
				for(int k = 0; k < Grid.width * Grid.height; k++){
					if(DeletePiece[k] == i && PieceManager.PieceMap[k] != null && checktype(PieceManager.PieceMap[k].State)){
						j++;
					}
				}

				xs[i] = new int[j];
				
				j = 0;
				for(int k = 0; k < Grid.width * Grid.height; k++){
					if(DeletePiece[k] == i && PieceManager.PieceMap[k] != null && checktype(PieceManager.PieceMap[k].State)){
						xs[i][j] = k;
						j++;
					}
				}
			}
			Act ();
		}

		public override void Delete(int i,int k){
			for(int j = 0;j < Grid.height;j ++){
				// Row height-1 gets wave 0 and row 0 gets wave height-1. With height 9, row 8 goes
				// first and row 0 goes last at wave 8. Columns never overlap, so plain overwrites
				// are enough here.
				DeletePiece[i * Grid.height + j] = Grid.height - j - 1;
			}
		}

		public override int SetParticleTime(){
			return Grid.height;
		}
	}
}
