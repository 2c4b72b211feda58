/*
 * A one-shot piece that, on any damage route, looks for a cacao tree on the board and slides to it
 * instead of vanishing at once. CheckTree keeps the tree it finds until AnimCallFunc(99), which
 * hands this piece to the tree's GimmickDamage and then destroys it. Inside that GimmickDamage,
 * this piece's acquisition picks which tree counter drops.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class CacaoSozai : Gimmick {
	private Piece tree;

	public CacaoSozai(){
	}

	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
	}

	public override void SkillDelete(){
		DamageProcess ();
	}

	public override void GimmickDamage(Piece gim = null){
		DamageProcess ();
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		DamageProcess ();
	}

	public override void Damage(int matchX, int matchY){
		DamageProcess ();
	}

	private void DamageProcess(){
		if (dead) {
			return;
		}
		// Setting dead first makes every later damage call return, so the piece is processed once.
		dead = true;
		if (Acquisition == 0) {
			PlaySound(1, 0);
		} else {
			PlaySound (1, 2);
		}
		if (CheckTree ()) {
			return;
		} else {
			// With no tree found, a true CheckTarget result returns before ScaleAndDestroy; a
			// false one lets the piece shrink away here.
			if (Container.CheckTarget (true,0,false, false)) {
				return;
			}
		}
		Container.ScaleAndDestroy (false, false, 0.3f);
	}

	private bool CheckTree(){
		// Scans all 81 cells in index order, so the tree with the lowest map index is chosen.
		for (int i = 0; i < 9 * 9; i++) {
			Piece piece = PieceManager.PieceMap [i];
			if(piece){
				//リストの先頭の木を取得したら
				if(piece.state == PieceManager.PieceState.cacao_tree0 || piece.state == PieceManager.PieceState.cacao_tree1){
					if (Acquisition == 0) {
						PlaySound (0, 1);
					} else {
						PlaySound (0, 3);
					}
					tree = piece;
					//盤面から外す
					Container.RemoveFromList();
					//その下まで移動させる
					Util.MoveToEase (Container, piece.Position, 1,-2);
					return true;
				}
			}
		}
		return false;
		//見つからなかったら普通に消す
	}

	public override void AnimCallFunc(int i){
		//チョコアニメのコールバック
		if(i == 99){
			if (tree) {
				if (Acquisition == 0) {
					PlaySound (2, 4);
				} else {
					PlaySound (2, 5);
				}
				tree.GimmickDamage (Container);
			}
			//消滅
			Container.ScaleAndDestroy (false, false, 0.3f);
		}
	}
}
}
