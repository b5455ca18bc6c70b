/*
 * Checks alpha-pulsing images, delayed showing, scrollbar visibility, ScrollRect scrolling and a
 * video layer that removes itself, all driven by the simulated frame loop. Each test builds its
 * objects in code, fills private fields through Set, then advances time with Frames.Step, Run or
 * RunUntil and asserts on the resulting alpha, activity, scale or callbacks. Every RunUntil is
 * given a frame limit and its result is asserted, so a condition that is never reached fails the
 * test.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Architecture.Tests
{
    public class EffectsAndVideoTests : EngineTest
    {
        /// <summary>
        /// The object is left inactive so every field is set before it is first enabled; the bounds
        /// 51 and 204 are alphas 0.2 and 0.8 (51/255, 204/255), the values the tests wait for.
        /// </summary>
        private static ImageAlphaFiditerMono Fidgeter(bool onStart)
        {
            var go = new GameObject("glow");
            go.SetActive(false);
            var fidgeter = go.AddComponent<ImageAlphaFiditerMono>();
            Set(fidgeter, "_image", go.GetComponent<Image>());
            fidgeter.figitOnStart = onStart;
            fidgeter.lowestX255 = 51;
            fidgeter.highestX255 = 204;
            fidgeter.speedAnimation = 3f;
            return fidgeter;
        }

        private static float Alpha(Component c) => c.GetComponent<Image>().color.a;

        [Fact]
        public void FidgeterPulsesFromStartUntilStopped()
        {
            var fidgeter = Fidgeter(true);
            fidgeter.gameObject.SetActive(true);

            // Reaching 0.2, then 0.8, then dropping below 0.5 shows the alpha goes down to the low
            // bound, up to the high bound and turns back down.
            Assert.True(Frames.RunUntil(() => Mathf.Approximately(Alpha(fidgeter), 0.2f), 100));
            Assert.True(Frames.RunUntil(() => Mathf.Approximately(Alpha(fidgeter), 0.8f), 100));
            Assert.True(Frames.RunUntil(() => Alpha(fidgeter) < 0.5f, 100));

            // One frame runs after StopFigit before the alpha is sampled, and it must then stay
            // fixed for 30 more frames.
            fidgeter.StopFigit();
            Frames.Step();
            float stopped = Alpha(fidgeter);
            Frames.Run(30);
            Assert.Equal(stopped, Alpha(fidgeter));
        }

        [Fact]
        public void ShowAndStartActivatesAndPulsesFromTheStartingAlphaUntilItsTokenIsCancelled()
        {
            var fidgeter = Fidgeter(false);
            fidgeter.setStarting = true;
            fidgeter.startingX255 = 128;
            var cts = new CancellationTokenSource();

            fidgeter.ShowAndStart(cts.Token).Forget();

            Assert.True(fidgeter.gameObject.activeSelf);
            // With setStarting, the alpha is already 128/255 (about 0.502) before any frame runs.
            Assert.Equal(128 / 255f, Alpha(fidgeter));
            Assert.True(Frames.RunUntil(() => Mathf.Approximately(Alpha(fidgeter), 0.2f), 100));
            Assert.True(Frames.RunUntil(() => Mathf.Approximately(Alpha(fidgeter), 0.8f), 100));
            // Cancelling the token given to ShowAndStart must stop the pulse, checked the same way
            // as StopFigit above.
            cts.Cancel();
            Frames.Step();
            float stopped = Alpha(fidgeter);
            Frames.Run(30);
            Assert.Equal(stopped, Alpha(fidgeter));
        }

        [Fact]
        public void DelayedShowActivatesTargetAfterEachEnableUnlessDestroyed()
        {
            // Both showers share one inactive target, so the test sees whether either of them
            // activates it.
            var target = new GameObject("hint");
            target.SetActive(false);
            GameObject Shower()
            {
                var g = new GameObject("shower");
                g.SetActive(false);
                var shower = g.AddComponent<DelayedShowMono>();
                Set(shower, "target", target);
                shower.delayMs = 500;
                return g;
            }
            GameObject go = Shower(), other = Shower();

            // The 500 ms delay has not passed after 25 frames but has by 35.
            go.SetActive(true);
            Frames.Run(25);
            Assert.False(target.activeSelf);
            Frames.Run(10);
            Assert.True(target.activeSelf);

            // Disabling and re-enabling the shower starts the delay again, so the hidden target
            // shows once more.
            target.SetActive(false);
            go.SetActive(false);
            go.SetActive(true);
            Frames.Run(35);
            Assert.True(target.activeSelf);

            target.SetActive(false);
            other.SetActive(true);
            Frames.Run(10);
            // The second shower is destroyed 10 frames into its delay; after 50 frames in all,
            // more than the 35 that sufficed above, the target must still be hidden.
            Object.Destroy(other);
            Frames.Run(40);
            Assert.False(target.activeSelf);
        }

        [Fact]
        public void ScrollbarShowsOnlyInFramesItWasUsedAndScrollRectScrollsToEnds()
        {
            var bar = new GameObject("bar");
            bar.AddComponent<RectTransform>();
            var show = bar.AddComponent<ShowScrollbarOnUsed>();
            var scroll = new GameObject("list").AddComponent<ScrollRect>();

            // A frame without ShowScrollBar leaves the bar at zero scale; the call shows it at
            // once and the next frame hides it again.
            Frames.Step();
            Assert.True(bar.transform.localScale == Vector3.zero);
            show.ShowScrollBar();
            Assert.True(bar.transform.localScale == Vector3.one);
            Frames.Step();
            Assert.True(bar.transform.localScale == Vector3.zero);

            scroll.ScrollToTop();
            Assert.True(scroll.normalizedPosition == new Vector2(0, 1));
            scroll.ScrollToBottom();
            Assert.True(scroll.normalizedPosition == Vector2.zero);
        }

        /// <summary>
        /// The VideoPlayer is assigned while the object is inactive, and the object is activated
        /// before the layer is returned.
        /// </summary>
        private static LayerVideoObject Layer()
        {
            var go = new GameObject("video layer");
            go.SetActive(false);
            var layer = go.AddComponent<LayerVideoObject>();
            Set(layer, "videoPlayer", go.AddComponent<VideoPlayer>());
            go.SetActive(true);
            return layer;
        }

        [Fact]
        public void VideoLayerDestroysItselfWhenTheClipEnds()
        {
            var layer = Layer();
            int finished = 0;
            GameObject destroyed = null;
            layer.OnVideoFinishedPlaying = () => finished++;
            layer.OnLayerObjectDestroyed = g => destroyed = g;

            // A 1-second clip has not ended after 50 frames; within 20 more, the layer's object
            // must be destroyed, passed to OnLayerObjectDestroyed and counted as finished once.
            layer.SetVideoAndPlay(new VideoClip("intro", 1.0));
            Frames.Run(50);
            Assert.Equal(0, finished);
            var go = layer.gameObject;
            // The check on go is true once the object is destroyed, through UnityEngine.Object's
            // bool conversion.
            Assert.True(Frames.RunUntil(() => !go, 20));
            Assert.Same(go, destroyed);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void EscapeSkipsOnlyAPlayingVideo()
        {
            var layer = Layer();
            int finished = 0;
            layer.OnVideoFinishedPlaying = () => finished++;

            // Escape pressed and released while no clip is playing must leave the layer alive.
            Input.SetKey(KeyCode.Escape, true);
            Frames.Step();
            Input.SetKey(KeyCode.Escape, false);
            Frames.Step();
            Assert.True(layer);

            layer.SetVideoAndPlay(new VideoClip("intro", 10.0));
            Frames.Run(5);
            // Five frames into a 10-second clip, Escape destroys the layer and reports it finished
            // once.
            Input.SetKey(KeyCode.Escape, true);
            Frames.Step();

            Assert.False(layer);
            Assert.Equal(1, finished);
        }
    }
}
