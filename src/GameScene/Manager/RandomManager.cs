/*
 * Builds a random ordering of the integers 0 to num-1 by drawing from a pool that shrinks by one
 * each step, and logs arrays as comma-separated text. Start and the test coroutine only call that
 * generator.
 */
using UnityEngine;
using System.Collections;

namespace GameScene.Manager
{
	public class RandomManager : MonoBehaviour {
		private RandomManager instance;


		void Awake()
		{
			instance = this;
			
		}
		// Use this for initialization
		void Start () {
			int[] dummy = GetRandom(4);
		}

		static IEnumerator InfiniteTest()
		{
			while(true)
			{
				int[] test = GetRandom(Random.Range(0,50));
				PrintArray(test);
				yield return new WaitForEndOfFrame();
			}
		}

		public static int[] GetRandom(int num)
		{
			int[] dataRandom = new int[num];
			int[] dummy = new int[num];
			for (int i = 0; i < num; i++)
			{
				dummy[i] = i;
			}
			for (int i = 0; i < num; i++)
			{
				// The int overload of Random.Range excludes its upper bound, so kk always indexes
				// the current pool. For num 3, pool {0,1,2} and kk 1 give 1, and the pool becomes
				// {0,2}.
				int kk = Random.Range(0,dummy.Length);
				dataRandom[i] = dummy[kk];
				dummy[kk] = -1;
				dummy = ResetDummy(dummy);
			}
			
			return dataRandom;
		}

		/// <summary>
		/// Copies every non-negative entry into an array one shorter. This relies on exactly one
		/// entry having just been set to -1.
		/// </summary>
		private static int[] ResetDummy(int[] dummy)
		{
			int[] reset = new int[dummy.Length -1];
			int resetNum = 0;
			for (int i = 0; i < dummy.Length; i++)
			{
				if (dummy[i] >= 0)
				{
					reset[resetNum] = dummy[i];
					resetNum++;
				}
			}
			return reset;
		}

		public static void PrintArray<T>(T[] param){
			string dummy = string.Empty;
			for (int i = 0; i < param.Length; i++)
			{
				dummy += param[i].ToString();
				if (i + 1 < param.Length)
				{
					dummy += ", ";
				}
			}
			Debug.Log("Value: " + dummy);
		}
	}
}
