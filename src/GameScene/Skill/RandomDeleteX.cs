/*
 * Fills DeletePiece for an X centred on cell i. The centre gets step 0, diagonal cells one column
 * and one row away get step 1, and cells two away get step 2, in all four diagonal directions. A
 * write only lowers a value already larger than the new one, so where shapes overlap the smaller
 * step stays.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>
	/// X shape: the V cells plus the same diagonals at lower row indices.
	/// </summary>
	public class RandomDeleteX : RandomDeleteShape {
		public RandomDeleteX() : base(){}
		public override void Delete(int i, int j){
			// The row test keeps the row offset inside one column; the index tests keep the
			// ±Grid.height column steps inside the array.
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
			// Row offset −2 must stay at or above 0.
			if(i % Grid.height > 1){
				//左
				if(i - 2 * Grid.height >= 0){
					if(DeletePiece[i - 2 * Grid.height - 2] > 2){
						DeletePiece[i - 2 * Grid.height - 2] = 2;
					}
				}
				//右
				if(i < (Grid.width - 2) * Grid.height){
					if(DeletePiece[i + 2 * Grid.height - 2] > 2){
						DeletePiece[i + 2 * Grid.height - 2] = 2;
					}
				}
			}
			// For i at column c, row r, the cell i − Grid.height − 1 is column c−1, row r−1.
			if(i % Grid.height > 0){
				//左
				if(i - Grid.height >= 0){
					if(DeletePiece[i - Grid.height - 1] > 1){
						DeletePiece[i - Grid.height - 1] = 1;
					}
				}
				//右
				if(i < (Grid.width - 1) * Grid.height){
					if(DeletePiece[i + Grid.height - 1] > 1){
						DeletePiece[i + Grid.height - 1] = 1;
					}
				}
			}
		}
		
		/// <summary>
		/// Steps 0, 1 and 2 give three steps.
		/// </summary>
		public override int SetParticleTime(){return 3;}
	}

}
