/*
 * Defines the shared lifecycle of dialogue controllers. Initialize finds the parent manager and
 * marks the controller ready, DONext handles each row, FinishProcess runs the ending, and Destroy
 * releases references. IsOK is true only after Initialize and while neither flag is set.
 */
using UnityEngine;

namespace Dialogue
{
	/// <summary>
	/// ダイアログの各コントローラ（背景・BGM・キャラクター・吹き出し・情報・カットイン・ポエム・SE）の基底クラス。
	/// mDialogueManager が行ごとに DONext を呼び、IsOK で処理の終わりを待つ。
	/// </summary>
	public abstract class mDialogueObjCtrl : MonoBehaviour
	{
		/// <summary>台本の中でこのコントローラが受け持つ行の数（読み込み時に数える）</summary>
		[System.NonSerialized]
		public int ParamNum = 0;

		/// <summary>処理中（この間マネージャーは次の行へ進まない）</summary>
		[System.NonSerialized]
		public bool inProcess = false;
		/// <summary>終了処理中</summary>
		[System.NonSerialized]
		public bool isFinish = false;

		protected mDialogueManager manager;

		private bool isInitialized = false;

		/// <summary>
		/// 初期化が済み、処理中でも終了処理中でもない
		/// </summary>
		public bool IsOK
		{
			get { return isInitialized && !inProcess && !isFinish; }
		}

		// 初期化
		public virtual void Initialize()
		{
			// Overrides must call this base method; otherwise isInitialized stays false and IsOK
			// never turns true.
			manager = GetComponentInParent<mDialogueManager>();
			inProcess = false;
			isFinish = false;
			isInitialized = true;
		}

		// 行ごとの処理
		public abstract void DONext(mainStory.Param mainStParam);

		// ダイアログ終了時の処理
		public abstract void FinishProcess(bool isPuzzle);

		// 始末
		public abstract void Destroy();
	}
}
