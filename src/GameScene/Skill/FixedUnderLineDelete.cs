/*
 * Builds a per-cell table for the fixed-deletion base: every cell starts at ParticleWait, and the
 * bottom LineNum rows get 0.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;
using System.Linq;

namespace GameScene.Skill
{
    /// <summary>
    /// 下から固定で消すスキル - FixedUnderLineDelete
    /// </summary>
    public class FixedUnderLineDelete : NewFixedDelete
    {
        // 消す行数
        [SerializeField]
        int LineNum = 3;
        // パーティクル遅延時間
        [SerializeField]
        int ParticleWait = 9;

        /// <summary>
        /// 下から消すマップを作成
        /// </summary>
        protected override void DeleteMapCreate(out int[] DeleteMap, out int ParticleTime)
        {
            ParticleTime = ParticleWait;
            DeleteMap = Enumerable.Repeat<int>(ParticleWait, Grid.width * Grid.height).ToArray<int>();
            // With LineNum 3, rows y = 0, 1 and 2 of every column are set to 0, using index x *
            // Grid.width + y.
            for (int y = 0; y < LineNum; y++)
            {
                for(int x = 0; x < Grid.width; x++)
                {
                    DeleteMap[x * Grid.width + y] = 0;
                }
            }
        }
    }
}
