/*
 * Tracks running animations by random keys and fires an end-of-batch callback once all of them
 * have finished. RegistAnimation marks a batch as started and adds a fresh 16-character key to a
 * static dictionary, and callers remove their key with UnRegistAnimation when done. A coroutine
 * started in Awake polls every frame. The first frame it sees the dictionary empty after a start,
 * it calls EndOfAllAnimation on each registered PieceCore and clears the started flag. Awake must
 * have run before any static call, because both the instance and the dictionary are set there.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Threading;
using GameScene.Object;

namespace GameScene.Manager
{
	public class AnimationManager : MonoBehaviour 
	{


		//アニメーションファンクの入ったリスト
		protected static Dictionary<string, AnimationFucDelegate> movingAnimList;
		//アニメーション動いているリストの時の状態管理変数  リストの変化を感知するので使う
		private int movingAnimListLength;
		//ループが動いているかどうか
		private bool isAnimationsStarted;
		public Thread monitorTheed;

		//インスタンス
		public static AnimationManager instance;
		//デリゲート
		public delegate void AnimationFucDelegate();

		public delegate void EndOfTurnFucDelegate();

		//コールバック登録リスト
		private List<EndOfTurnFucDelegate>  callBackFuncsList = new List<EndOfTurnFucDelegate>();

		//コールバックメソッド入っているリスト（ピースかサポートしかない）
		private List<PieceCore>  needCallBackList = new List<PieceCore>();

		/// <summary>
		/// アニメーションを登録する
		/// </summary>
		/// <returns>The animation.</returns>
		public static string RegistAnimation()
		{
			//アニメーションが開始されたことをフラグで表す
			instance.isAnimationsStarted = true;
			//アニメーションの名前(ピース名かサポート名それそのままだと衝突する可能性があるので衝突しないような名前に変更する)
			string name = string.Empty;
			//シード値を作成する
			long tick = DateTime.Now.Ticks + rep;
			rep++;
			//ランダム関数をシード値をして動かす
			System.Random ran = new System.Random((int)(tick & 0xFFFFFFFF) | (int)(tick >> rep));
			// ピースの名前変更作業
			for (int i = 0; i < 16; i++)
			{
				int next = ran.Next() + UnityEngine.Random.Range(-rep, rep);

				//偶数なら数字、奇数なら英字にする
				char ch;

				//数字のパターン
				if (next % 2 == 0)
				{
					ch = (char)(48 + (ushort)(next % 10)); // 48は0の文字コード値 //数字に変換

				}
				//英字のパターン
				else
				{
					ch = (char)(65 + (ushort)(next % 26)); //アルファベットに変換
				}
				// 名前に1文字の数字かアルファベットを追加する
				name += ch.ToString();
			}

			//ピースの名前をつくれたので名前を当て込んで新たにリスト追加
			string name16 = name;
			// Dictionary.Add throws if the key is already present. The value stays null because
			// only the key's presence is tracked.
			movingAnimList.Add(name16,null);
			//追加された際のコールバック（どうでもいい）
			instance.AnimationAddedCallBack();

			return name16;

			
		}

		/// <summary>
		/// コールバックをくっつける
		/// </summary>
		/// <param name="one">One.</param>
		public static void setAnimationFinshedCallBack(PieceCore one)
		{
			// Nothing in this class removes entries, so each added piece is notified at the end of
			// every later batch, and adding the same piece twice notifies it twice.
			instance.needCallBackList.Add(one);
		}
		/// <summary>
		/// アニメーションの登録取り消し
		/// </summary>
		/// <param name="name">Name.</param>
		public static void UnRegistAnimation(string name)
		{
			movingAnimList.Remove(name);
		}

		private static void RunAnimation()
		{
		}
		/// <summary>
		/// リスト追加される時のコールバック
		/// </summary>
		public void AnimationAddedCallBack()
		{
		}
		/// <summary>
		/// リストから削除された際のコールバック
		/// </summary>
		public void AnimationRemovedCallBack()
		{
			Debug.Log("ListRemoved");
		}
		/// <summary>
		/// リストが止まったときに呼び出されるコールバック
		/// </summary>
		public void AnimationListFinshedCallBack()
		{
			Debug.Log("ListFinished");

			foreach (PieceCore one in needCallBackList) {
				one.EndOfAllAnimation ();
			}
		}

		//追加するターン終了時のコールバック
		public void addCallBackDelegateFunc(EndOfTurnFucDelegate one)
		{
			callBackFuncsList.Add(one);
		}

		/// <summary>
		/// リストのサイズ監視機
		/// </summary>
		/// <returns>The fuc.</returns>
		IEnumerator MonitorFuc()
		{
			// This runs for the lifetime of the component, one check per frame, so removal of the
			// last key is noticed on the next frame and not at the moment of removal.
			while (true) {
				//リストの大きさが0のとき
				if (movingAnimList.Count == 0) {
					//リストのサイズが0になっていて何かしら　動いているとき(これがあるから動いたらマッピングするような作業になっていた)
					if (isAnimationsStarted) {
						//すべてのアニメーションが終わったときのコールバック？
						AnimationListFinshedCallBack ();

						//一回のターンが終わったことを表す変数
						isAnimationsStarted = false;
					}
					movingAnimListLength = movingAnimList.Count;
				}
				yield return null;
			}
	}

		void Awake(){
			instance = this;
			movingAnimList =new Dictionary<string, AnimationFucDelegate>();
			StartCoroutine(this.MonitorFuc());

		}


		IEnumerator startUp()
		{
			yield return null;
			Debug.Log("startUP");
		}



		void Update () 
		{
		
			
		}
		public float oop;
		private static int rep = 0;
		private bool Flag= false;
	}
}
