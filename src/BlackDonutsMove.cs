/*
 * On start, shifts this object -3 on z, then over one second eases it to the piece manager's donut
 * position while shrinking it to 0.7 scale; when the y move ends it sets MoveCount to -1 and
 * destroys itself.
 */
using UnityEngine;
using DG.Tweening;

public class BlackDonutsMove : MonoBehaviour {



	void Start () {
		Transform EndTrans = GameScene.Manager.PieceManager.action.donutsMovePosition.gameObject.transform;

		//ドーナツサイズ
		transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

		transform.position = transform.position + new Vector3(0,0,-3);

		transform.DOMoveX( EndTrans.position.x, 1.0f ).SetEase( Ease.InOutCubic );
		transform.DOMoveY( EndTrans.position.y, 1.0f ).SetEase( Ease.InOutCubic ).OnComplete( DestroyProcess );
		transform.DOScale( new Vector3( 0.7f, 0.7f, 1f ), 1.0f );

	}

	void DestroyProcess () {
		GameScene.Manager.GameManager.action.MoveCount = -1;
		Destroy( gameObject );
	}


}
