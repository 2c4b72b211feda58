/*
 * Clears up to num whole rows that each hold at least one deletable piece. Each row empties in
 * waves from column 0 to the last column. Like RandomDeleteColumn, Action picks rows instead of
 * cells, then groups the cells by wave for Act.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill{
	public class RandomDeleteRow : RandomDeleteShape {

		public RandomDeleteRow() : base(){}

		public override void Action(int num){
			int[] DeleteMemory = new int[num];
			int rnd;
			// Holds row numbers, so count can never exceed Grid.height.
			int[] PieceMemory = new int[Grid.height];
			int count = 0;
			
			
			DeletePiece = new int[Grid.width * Grid.height];
			
			ParticleTime = SetParticleTime ();

			//消されるピースがある行を記録
			for(int row = 0;row < Grid.height;row++){
				for(int column = 0;column < Grid.width;column++){
					// The cell index is column * Grid.height + row, so this walks one row across
					// all columns. The first deletable piece found qualifies the row.
					if(PieceManager.PieceMap[column * Grid.height + row] != null && checktype(PieceManager.PieceMap[column * Grid.height + row].State)){
						PieceMemory[count] = row;
						count ++;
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
			for(int j = 0;j < Grid.width;j ++){
				// Column j gets wave j. With width 7, column 0 fires at wave 0 and column 6 at
				// wave 6, so ParticleTime = width covers every wave.
				DeletePiece[i + j * Grid.height] = j;
			}
		}

		public override int SetParticleTime(){
			return Grid.width;
		}
	}
}
