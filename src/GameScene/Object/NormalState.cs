/*
 * Ordinary piece that, at setup, starts a coroutine through its container to swap between two
 * sprites as a random blink.
 */
using System.Collections;
using UnityEngine;

namespace GameScene.Object
{
    public class NormalState : UsualPiece
    {
        public NormalState()
        {
        }

        public override void InitProcessInside(Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
        {
            Container.runCortian(spriteAnimation);
        }

        IEnumerator spriteAnimation()
        {
            float random = 0;
            float timer = 0;
            while (true)
            {
                // Sprite 0 is reset every frame, so sprite 1 shows only during the 0.1-second wait
                // below.
                Render.sprite = mySprites[0];
                if (timer > 5)
                {
                    // After 5 seconds, each frame draws a random value between 0 and timer; once
                    // that value exceeds 5, the blink plays and both values reset, so longer waits
                    // make a blink more likely.
                    random = Random.Range(0, timer);
                }

                if (random > 5)
                {
                    Render.sprite = mySprites[1];
                    timer = 0;
                    random = 0;
                    yield return new WaitForSeconds(0.1f);
                }

                timer += Time.deltaTime;
                yield return null;
            }
        }
    }
}
