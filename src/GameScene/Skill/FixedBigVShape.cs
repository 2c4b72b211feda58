/*
 * Supplies a fixed per-cell table and a particle wait to the fixed-deletion base it overrides.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 巨大Ｖ字型に固定して消すスキル - FixedBigVShape
    /// </summary>
    public class FixedBigVShape : NewFixedDelete
    {
        [SerializeField]
        int ParticleWait = 9;

        /// <summary>
        /// 巨大Ｖ字型に消すマップを作成
        /// </summary>
        protected override void DeleteMapCreate(out int[] DeleteMap, out int ParticleTime)
        {
            ParticleTime = ParticleWait;
            // Eighty-one entries in cell-index order; unlike the line variants, these values are
            // fixed and do not follow ParticleWait or the Grid size.
            DeleteMap = new int[]
            {
                9, 9, 9, 9, 9, 9, 9, 1, 1,
                9, 9, 9, 9, 9, 1, 1, 9, 9,
                9, 9, 9, 1, 1, 9, 9, 9, 9,
                9, 1, 1, 9, 9, 9, 9, 9, 9,
                1, 9, 9, 9, 9, 9, 9, 9, 9,
                9, 1, 1, 9, 9, 9, 9, 9, 9,
                9, 9, 9, 1, 1, 9, 9, 9, 9,
                9, 9, 9, 9, 9, 1, 1, 9, 9,
                9, 9, 9, 9, 9, 9, 9, 1, 1,
            };
        }
    }
}
