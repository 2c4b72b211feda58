/*
 * Runs garbage collection and unloads unused Unity assets at a set interval while enabled. StartGC
 * sets the interval in whole seconds and StopGC pauses it. The fields are static, so every active
 * instance's Update advances the same timer.
 */
using UnityEngine;

namespace multi {
    public class GCUpdate : MonoBehaviour
    {
        static int timer;
        static float time;
        static bool start;


        public static void StartGC(int n)
        {
            start = true;
            timer = n; 
        }

        public static void StopGC()
        {
            start = false;
        }

        /// <summary>
        /// リアルタイムでガベージコレクションを行う
        /// このメソッドを呼ぶと、タイマーが立たなくても
        /// リアルタイムでガベージコレクションを行ってしまう。
        /// 注意
        /// </summary>
        public static void CallGC()
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        private void Update()
        {
            if ( !start ) return;

            time += Time.deltaTime;

            // With n = 10, collection runs on the first frame the total passes 10 seconds, then
            // the count restarts at zero.
            if ( time > timer )
            {
                //リソースのアンロード
                time = 0;
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
        }

    }
}
