/*
 * Builds a per-cell table for the fixed-deletion base: every cell starts at ParticleWait, and the
 * top LineNum rows get 0.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;
using System.Linq;

namespace GameScene.Skill
{
    /// <summary>
    /// 上を固定で消すスキル - TopLineDelete
    /// </summary>
    public class FixedTopLineDelete : NewFixedDelete
    {
        // 消す行数
        [Range(1, 9)] [SerializeField]
        int LineNum = 2;
        //　パーティクル再生までの待機時間
        [SerializeField]
        int ParticleWait = 9;


        /// <summary>
        /// 上から消すマップを作成
        /// </summary>
        protected override void DeleteMapCreate(out int[] DeleteMap, out int ParticleTime)
        {
            ParticleTime = ParticleWait;
            DeleteMap = Enumerable.Repeat<int>(ParticleWait, Grid.width * Grid.height).ToArray<int>();
            // Rows are the y part of index x * Grid.width + y; with a height of 9 and LineNum 2,
            // rows 7 and 8 of every column are set to 0.
            for (int y = Grid.height - LineNum; y < Grid.height; y++)
            {
                for(int x = 0; x < Grid.width; x++)
                {
                    DeleteMap[x * Grid.width + y] = 0;
                    
                }
            }
            
        }
    }
}
