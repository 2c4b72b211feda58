/*
 * Warp cell that pairs with another warp of the same state and Type but a different acquisition
 * value. On its first BeginOfTurn it scans GimmickManager.fixGimmicks for that partner and stores
 * its index in parallelPos. The side with acquisition 1, which is rotated 180 degrees at setup,
 * then starts the container's warp polling.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Warp : FixCore
    {
        private bool oneCall;
        
        /// <summary>
        /// ワープ
        /// </summary>
        public Warp()
        {
        }

        public override void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            if(Acquisition == 1)
            Container.transform.Rotate(new Vector3(0,0,180));
        }

        public override void BeginOfTurn()
        {
            // oneCall limits the partner search to the first turn.
            if (!oneCall)
            {
                oneCall = true;
                for( var i = 0; i < Grid.Height; ++i)
                {
                    for( var j = 0; j < Grid.Width; ++j)
                    {
                        // Uses the same x * Width + y layout as FixGimmick, with j as x and i as
                        // y. The break exits only the inner loop, so a match found in a later row
                        // overwrites parallelPos.
                        var num = j * Grid.Width + i;
                        var fix = GimmickManager.fixGimmicks[num];
                        if(fix && fix.state == State && fix.acquisition != Acquisition && fix.Type == Type)
                        {
                            Container.parallelPos = num;
                            break;
                        }
                    }
                }

                // Only the acquisition 1 side polls, and only after a partner has been found.
                if (Container.parallelPos >= 0 && Acquisition == 1)
                {
                    Container.UnlimitedWarp();
                }
            }
        }
    }
}
