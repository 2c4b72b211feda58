/*
 * Base for skills that delete pieces in shaped groups timed as waves. Action picks up to num
 * deletable pieces at random, and the subclass's Delete stamps a wave number onto each cell of its
 * shape in DeletePiece. Action then groups each wave's cells into xs and starts the particles
 * through Act. AfterEachAnimation raises one wave's pieces, and AfterAnimation destroys every
 * listed piece, drops the rest and calls FinishSkill.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;
using System.Collections.Generic;

namespace GameScene.Skill{
	public abstract class RandomDeleteShape : SubSkill {
		/// <summary>
		/// xs[t] lists the cell indices deleted in wave t, for t from 0 to ParticleTime - 1.
		/// </summary>
		protected int[][] xs;
		/// <summary>
		/// Holds the wave number for each cell. The value ParticleTime marks a cell as kept, since
		/// only values below it are grouped into xs.
		/// </summary>
		protected int[] DeletePiece;
		protected int ParticleTime;
		public abstract void Delete(int i,int j);
		public abstract int SetParticleTime();

		protected RandomDeleteShape() : base(){}

		public override void Action(int num){
			int[] DeleteMemory = new int[num];
			int rnd;
			int[] PieceMemory = new int[Grid.height * Grid.width];
			int count = 0;
			DeletePiece = new int[Grid.width * Grid.height];
			
			ParticleTime = SetParticleTime ();
			
			for(int j = 0;j < Grid.width * Grid.height;j ++){
				DeletePiece[j] = ParticleTime;
				if(PieceManager.PieceMap[j] != null && checktype(PieceManager.PieceMap[j].State)){
					PieceMemory[count] = j;
					count ++;
				}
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
				List<int> j = new List<int>();
				for(int k = 0; k < Grid.width * Grid.height; k++){
					// Cells are checked again here, so an empty or non-deletable cell inside a
					// shape is left out even when it received a wave number.
					if(DeletePiece[k] == i && PieceManager.PieceMap[k] != null && checktype(PieceManager.PieceMap[k].State)){
						j.Add(k);
					}
				}
				xs[i] = j.ToArray();
			}
			Act ();
		}

		public virtual void Act(){
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, ParticleTime, (SubSkill)this,ParticleManager.SkillParticle.hit);
		}
		
		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for(int i = 0;i < ParticleTime; i++){
				for(int j = 0;j < xs[i].Length;j ++){
					DestroyPiece(xs[i][j]);
				}
			}
			PieceManager.action.DropPiece (0.38f);
			FinishSkill ();
		}

		public override void AfterEachAnimation(int i){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs[i],xs[i].Length);
		}

		public override void FinishSkill(){
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
		}

		/// <summary>
		/// Returns true when num is not among the first i entries of array, that is, when it has
		/// not been picked yet.
		/// </summary>
		protected bool check(int[] array,int num,int i){
			for(int j = 0;j < i;j ++){
				if(num == array[j]){
					return false;
				}
			}
			return true;
		}

		protected bool checktype(PieceManager.PieceState state){
			if(state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece || state == PieceManager.PieceState.dyna){
				return true;
			}
			return false;
		}
	}
}
