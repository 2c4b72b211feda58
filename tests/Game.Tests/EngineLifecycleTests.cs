/*
 * Checks that ReadyFlash beside an Image sets the image's alpha to 0.75 after ten frames and 1
 * after thirty.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EngineLifecycleTests : EngineTest
    {
        [Fact]
        public void ReadyFlashPulsesItsImageFrameByFrame()
        {
            var go = new GameObject("Ready", typeof(Image));
            go.AddComponent<ReadyFlash>();
            Image image = go.GetComponent<Image>();

            EngineLoop.RunFrames(10);
            Assert.Equal(0.75f, image.color.a, 3);
            // Frames add up, so this check falls at frame thirty.
            EngineLoop.RunFrames(20);
            Assert.Equal(1f, image.color.a, 3);
        }
    }
}
