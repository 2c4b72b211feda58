/*
 * Removes special pieces in a layout that a subclass supplies, played out as timed waves of
 * particles. BeginAction gets a wave index for each cell and a wave count from DeleteMapCreate. It
 * gathers each wave's qualifying cells into TargetPiece for ParticlePlay and also keeps them in
 * one flat DeletePiece list, which ParticleAfter destroys before dropping the board.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>特定攻撃パーツを指定された配置で削除する効果</summary>
	public abstract class NewFixedDelete: SubSkill {
		private int[][] TargetPiece;
		/// <summary>
		/// Subclasses return one wave index per board cell (Grid.width*Grid.height entries) and put
		/// the wave count in ParticleTime; a cell whose index lies outside 0..ParticleTime-1 is
		/// never picked.
		/// </summary>
		protected abstract void DeleteMapCreate(out int[] DeleteMap, out int ParticleTime);
		private List<int> DeletePiece = new List<int>();
		
		/// <summary>どのパーツを消すか決める</summary>
		protected override void BeginAction() {
			int[] Map;
			int BeamTime;
			this.DeleteMapCreate(out Map, out BeamTime);
			
			TargetPiece=new int[BeamTime][];
			
			for(int i=0; i<BeamTime; i++) {
				List<int> Nomination=new List<int>();
				
				for(int j=0; j<Grid.width*Grid.height; j++) {
					// A cell joins wave i only when its map entry equals i, it holds a piece, and
					// checktype accepts that piece's state; e.g. Map[5]==2 with a bomb at 5 puts 5
					// into TargetPiece[2].
					if(Map[j]==i && PieceManager.PieceMap[j]!=null && this.checktype(PieceManager.PieceMap[j].State)) {
						Nomination.Add(j);
						DeletePiece.Add(j);
					}
				}
				
				TargetPiece[i]=Nomination.ToArray();
			}
			
			this.ParticlePlay(TargetPiece, BeamTime);
		}
		
		/// <summary>パーティクルが出た後の処理</summary>
		protected override void ParticleAfter() {
			for(int i=0; i<DeletePiece.Count; i++) {
				this.DestroyPiece(DeletePiece[i]);
			}
			
			PieceManager.action.DropPiece(0.38f);
		}
				/// <summary>
				/// True only for the seven special states listed; ordinary pieces and any other
				/// state give false.
				/// </summary>
				protected bool checktype(GameScene.Manager.PieceManager.PieceState state) {
						if (state == GameScene.Manager.PieceManager.PieceState.treasureBox || state == GameScene.Manager.PieceManager.PieceState.arrowHorizontal || state == GameScene.Manager.PieceManager.PieceState.arrowVertical || state == GameScene.Manager.PieceManager.PieceState.bomb || state == GameScene.Manager.PieceManager.PieceState.rainbow || state == GameScene.Manager.PieceManager.PieceState.eviPiece || state == GameScene.Manager.PieceManager.PieceState.dyna) {
								return true;
						}
						return false;
				}
	}
}
