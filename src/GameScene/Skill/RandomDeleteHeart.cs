/*
 * Deletes a heart-shaped cluster around each chosen piece over three waves. The first wave plays
 * with a heart particle and the other two with a hit particle.
 */
using GameScene.Object;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill{
	public class RandomDeleteHeart : RandomDeleteShape{
		
		public RandomDeleteHeart() : base(){}
		public override void Delete(int i,int j){
			// Cells one column back: the two diagonal cells get wave 2, the cell at the same
			// position gets wave 1, and the cell two columns back gets wave 2. Each write only
			// lowers the value, so overlapping hearts keep the earliest wave.
			if( i - Grid.height >= 0){
				if(i % Grid.height != 0){
					if(DeletePiece[i - Grid.height - 1] > 2){
						DeletePiece[i - Grid.height - 1] = 2;
					}
				}
				if(i % Grid.height != Grid.height - 1){
					if(DeletePiece[i - Grid.height + 1] > 2){
						DeletePiece[i - Grid.height + 1] = 2;
					}
				}
				if(DeletePiece[i - Grid.height] > 1){
					DeletePiece[i - Grid.height] = 1;
				}
				if(i - 2 * Grid.height >= 0){
					if(DeletePiece[i - 2 * Grid.height] > 2){
						DeletePiece[i - 2 * Grid.height] = 2;
					}
				}
			}
			// The same pattern is applied one and two columns forward, guarded so the index stays
			// below the grid size.
			if(i < (Grid.width - 1) * Grid.height){
				if(i % Grid.height != 0){
					if(DeletePiece[i + Grid.height - 1] > 2){
						DeletePiece[i + Grid.height - 1] = 2;
					}
				}
				if(i % Grid.height != Grid.height - 1){
					if(DeletePiece[i + Grid.height + 1] > 2){
						DeletePiece[i + Grid.height + 1] = 2;
					}
				}
				if(DeletePiece[i + Grid.height] > 1){
					DeletePiece[i + Grid.height] = 1;
				}
				if(i < (Grid.width - 2) * Grid.height){
					if(DeletePiece[i + 2 * Grid.height] > 2){
						DeletePiece[i + 2 * Grid.height] = 2;
					}
				}
			}
			// In its own column only lower positions are marked, i - 1 at wave 1 and i - 2 at wave
			// 2. The remainder checks keep both inside the same column.
			if(i % Grid.height != 0){
				if(DeletePiece[i - 1] > 1){
					DeletePiece[i - 1] = 1;
				}
				if(i % Grid.height != 1){
					if(DeletePiece[i - 2] > 2){
						DeletePiece[i - 2] = 2;
					}
				}
			}
			DeletePiece[i] = 0;
		}

		public override void Act(){
				// Splits the three wave lists so wave 0 plays as a heart and waves 1 and 2 play as
				// hits, each through its own PlayParticle call.
				int[][] x1 = new int[1][];
				int[][] x2 = new int[2][];
				x1[0] = xs[0];
				x2[0] = xs[1];
				x2[1] = xs[2];
				SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (x1, 1, (SubSkill)this, ParticleManager.SkillParticle.heart);
				SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (x2, 2, (SubSkill)this, ParticleManager.SkillParticle.hit);
		}

		public override int SetParticleTime(){
			return 3;
		}

	}
}
