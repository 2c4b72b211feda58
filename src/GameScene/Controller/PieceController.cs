/*
 * Turns mouse or touch input into piece swaps during play. Update checks the GameManager flags and
 * state each frame. The selector keeps the pressed piece in pointer, and while the button stays
 * down it looks under the cursor for a different movable Ready piece. It then hands both pieces to
 * PieceManager for the distance and rule checks.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Controller
{
	public class PieceController : MonoBehaviour {

		public static PieceController action;

		public static int TapPieceCordinate { get; private set;}

		private bool ishold = false;//タッチフラグ

		/// <summary>
		/// どこから移動し始めているかを持っておく変数
		/// </summary>
		private GameObject pointer;
		/// <summary>
		/// 移動先を保存しておく変数
		/// </summary>
		private GameObject selected;
		/// <summary>
		/// ManagerのInstance保存
		/// </summary>
		private PieceManager pieceM;

		void Awake()
		{
			// The last Awake to run wins, and other code reaches this controller through the
			// static field.
			PieceController.action = this;
		}

		// Use this for initialization
		void Start () {

			// This is read in Start rather than Awake, so it runs after every object's Awake.
			this.pieceM = PieceManager.action;

		}

		// Update is called once per frame
		void Update () {
			//スタートフラグが立っていなかったら
			if(!GameManager.GameStartFlag) return;

			//終了フラグが建っていたらはじく
			if (GameManager.action.ClearFlag)return;

			//何かしらの状態の時ははじく
			if (GameManager.action.ClearJudgementBool())return;

			//プレイ中 or ドロップ and スポーン中の時
			if ( GameManager.CheckState(GameState.Playing) || (StageManager.timeSpeed && GameManager.CheckState(GameState.DropAndSpawn)) )
			{
				// During DropAndSpawn the player may still drag pieces only when
				// StageManager.timeSpeed is true, and the swap-availability check runs only in
				// Playing.
				pieceSelector();
				if (GameManager.CheckState(GameState.Playing)) {
					SupportManager.support.CheckSwapable();
				}
			}
			//敗北状態
			else if (GameManager.CheckState(GameState.Lose))
			{
				// The loss and skill states both just wait for the continue step, and the selector
				// is not run.
				SupportManager.support.WaitForContinue();
			}
			//スキル使用中
			else if (GameManager.CheckState(GameState.Skill))
			{	
				SupportManager.support.WaitForContinue();
			}
		}

		/// <summary>
		/// ピースを選択する処理
		/// </summary>
		private void pieceSelector()
		{
			//タッチを入力した時
			if (Input.GetMouseButtonDown(0)) 
			{
				ishold = true;
				SupportManager.support.StopAnimation();

				//開始地点が指定されていなかったら
				if (this.pointer == null) {
					this.pointer = this.pieceM.pieceTouchChecker(Input.mousePosition);
				}
				//開始地点が指定されていたら
				if (this.pointer != null) {
					//ピース以外、または動かせないピースに当たったとき
					if (!this.pointer.name.Contains ("Piece") || (this.pointer.name.Contains ("Piece") && !this.pointer.GetComponent<GameScene.Object.Piece> ().move || this.pointer.GetComponent<GameScene.Object.Piece> ().situation != PieceManager.PieceSituation.Ready)) {
						// The pressed object is dropped unless it is named as a piece, can move
						// and is Ready, so a drag can only start from such a piece.
						this.pointer = null;
					}
				}
			}
			//ピースをドラッグしている時
			else if (Input.GetMouseButton(0) && this.ishold) 
			{
				//先にスタート位置が指定されていたら
				if (this.pointer != null) {
					//選択中ので指させているものがあったらそれを格納する
					this.selected = this.pieceM.pieceTouchChecker(Input.mousePosition);
					//選択したものがnullじゃなかったら（移動先が決まったら）
					if (this.selected != null && this.pointer != this.selected && this.selected.name.Contains("Piece") && this.selected.GetComponent<GameScene.Object.Piece>().move && this.selected.GetComponent<GameScene.Object.Piece>().situation == PieceManager.PieceSituation.Ready) {
						//距離を判定する
						if (this.pieceM.DistanceChecker(this.pointer, this.selected)) {
							// Both references are cleared whether or not the distance check
							// passes, and pointer is only set again on a new press, so each press
							// gives at most one swap attempt.
							this.pieceM.RuleChecker(this.pointer, this.selected);
							this.pointer = null;
							this.selected = null;
						} else {
							this.pointer = null;
							this.selected = null;
						}
					}
				}
			}
			//マウスの左が離された時
			else if(Input.GetMouseButtonUp(0))
			{
				this.pointer = null;
				this.ishold = false;
			}

			return;
		}
	}
}
