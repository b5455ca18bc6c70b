using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Architecture.Tests
{
    public class MotionTests : EngineTest
    {
        private static PredefinedAnimationAnimateCommon Preset(string id, string group, TargetComponent component, Vector3 target, float speed) =>
            new PredefinedAnimationAnimateCommon { identifier = id, corIdentifier = group, component = component, targetValue = target, speed = speed, completed = new UnityEvent() };

        [Fact]
        public void AnimateRunsEveryPresetOfTheIdToItsTarget()
        {
            var go = new GameObject("panel");
            go.SetActive(false);
            var animate = go.AddComponent<AnimateCommon>();
            animate.predefinedAnimations.Add(Preset("show", "scale", TargetComponent.LocalScale, new Vector3(2, 2, 2), 6));
            animate.predefinedAnimations.Add(Preset("show", "move", TargetComponent.LocalPosition, new Vector3(0, 3, 0), 6));
            animate.predefinedAnimations.Add(Preset("hide", "other", TargetComponent.LocalScale, Vector3.zero, 6));
            int completed = 0;
            animate.predefinedAnimations.ForEach(p => p.completed.AddListener(() => completed++));
            go.SetActive(true);

            animate.Animate("show");

            Assert.True(Frames.RunUntil(() => completed == 2, 100));
            Frames.Run(5);
            Assert.Equal(2, completed);
            Assert.True(go.transform.localScale == new Vector3(2, 2, 2));
            Assert.True(go.transform.localPosition == new Vector3(0, 3, 0));
        }

        [Fact]
        public void PresetsOfOneGroupStopEachOtherAndDestroyEndsThem()
        {
            var go = new GameObject("panel");
            go.SetActive(false);
            var animate = go.AddComponent<AnimateCommon>();
            var right = Preset("right", "move", TargetComponent.LocalPosition, new Vector3(10, 0, 0), 30);
            var left = Preset("left", "move", TargetComponent.LocalPosition, new Vector3(-1, 0, 0), 30);
            animate.predefinedAnimations.AddRange(new[] { right, left });
            int rightDone = 0, leftDone = 0, destroyInit = 0;
            right.completed.AddListener(() => rightDone++);
            left.completed.AddListener(() => leftDone++);
            go.SetActive(true);

            animate.Animate("right");
            Frames.Run(5);
            animate.Animate("left");
            Assert.True(Frames.RunUntil(() => leftDone == 1, 100));
            Assert.True(go.transform.localPosition == new Vector3(-1, 0, 0));

            animate.Animate("right");
            Frames.Run(2);
            animate.Animate("left");
            Frames.Run(2);
            animate.DestroyInit = () => destroyInit++;
            animate.Destroy();
            Frames.Run(30);

            Assert.Equal(1, destroyInit);
            Assert.False(go);
            Assert.Equal(0, rightDone);
            Assert.DoesNotContain(Logs, l => l.type == LogType.Exception);
        }

        [Fact]
        public void PositionControllerTweensToPositionPlusModifiers()
        {
            var go = new GameObject("unit");
            go.SetActive(false);
            Set(go.AddComponent<LineTweener>(), "speed", 20f);
            var controller = go.AddComponent<BasePositionController>();
            go.SetActive(true);
            Frames.Step();
            var changed = new List<Vector3>();
            controller.PositionChanged = changed.Add;

            controller.MoveToPosition(new Vector3(2, 0, 0));
            Assert.True(Frames.RunUntil(() => changed.Count == 1, 1000));
            controller.AddPositionModifier(new Vector3(0, 1, 0));
            Assert.True(Frames.RunUntil(() => changed.Count == 2, 1000));
            Assert.True(go.transform.localPosition == new Vector3(2, 1, 0));
            controller.RemovePositionModifier(new Vector3(0, 1, 0));
            Assert.True(Frames.RunUntil(() => changed.Count == 3, 1000));
            Assert.True(go.transform.localPosition == new Vector3(2, 0, 0) && changed[2] == new Vector3(2, 0, 0));
            go.SetActive(false);
            go.SetActive(true);
            controller.MoveToPosition(new Vector3(0, 2, 0));
            Assert.True(Frames.RunUntil(() => changed.Count == 4, 1000));
            Assert.True(go.transform.localPosition == new Vector3(0, 2, 0));

            controller.AddPositionModifier(new Vector3(0, 0, 1));
            controller.SetPosition(new Vector3(5, 0, 0));
            Assert.True(go.transform.position == new Vector3(5, 0, 1));
        }

        [Fact]
        public void ScaleTweenerMovesScaleToOnePlusOffset()
        {
            var go = new GameObject("icon");
            go.SetActive(false);
            go.transform.localScale = Vector3.zero;
            var tweener = go.AddComponent<ScaleTweenerMono>();
            Set(tweener, "smooth", true);
            Set(tweener, "speed", 6f);
            Set(tweener, "ApplyOffset", true);
            tweener.offsetVal.Value = new Vector3(1, 0, 0);
            int finished = 0;
            tweener.OnTweenFinished = () => finished++;
            go.SetActive(true);

            Frames.Run(5);
            Assert.True(go.transform.localScale.x > 0f && go.transform.localScale.x < 1f);
            Assert.True(Frames.RunUntil(() => finished == 1, 100));
            Assert.True(go.transform.localScale == new Vector3(2, 1, 1));

            tweener.offsetVal.AddModifier(new Vector3(0, 1, 0));
            Assert.True(Frames.RunUntil(() => finished == 2, 100));
            Assert.True(go.transform.localScale == new Vector3(2, 2, 1));
        }

        [Fact]
        public void ScaleTweenerSnapsWithoutSmoothAndLerpsWithIt()
        {
            var snap = new GameObject("snap");
            snap.transform.localScale = Vector3.zero;
            snap.AddComponent<ScaleTweenerMono>();
            var lerp = new GameObject("lerp");
            lerp.SetActive(false);
            lerp.transform.localScale = Vector3.zero;
            var lerping = lerp.AddComponent<ScaleTweenerMono>();
            Set(lerping, "smooth", true);
            Set(lerping, "lerp", true);
            Set(lerping, "speed", 6f);
            lerp.SetActive(true);

            Frames.Step();
            Assert.True(snap.transform.localScale == Vector3.one);
            Assert.True(Mathf.Approximately(lerp.transform.localScale.x, 0.1f));
            Frames.Step();
            Assert.True(Mathf.Approximately(lerp.transform.localScale.x, 0.19f));
        }

        [Fact]
        public void CorWithoutOwnerRunsOnTheDelegator()
        {
            int ticks = 0, passed = 0, stopped = 0;
            var cor = new Cor { ValidateMethod = () => ticks >= 3, OnValidateTick = () => ticks++, OnValidatePassed = () => passed++, OnStop = () => stopped++ };

            cor.Start();

            Assert.True(Frames.RunUntil(() => passed == 1, 10));
            Assert.Equal((3, 1, false), (ticks, stopped, cor.IsWorking));

            var ready = new Cor { ValidateMethod = () => true, OnValidatePassed = () => passed++, OnStop = () => stopped++ };
            ready.Start();
            Frames.Run(2);
            Assert.Equal((2, 2, false), (passed, stopped, ready.IsWorking));
        }

        [Fact]
        public void FollowerKeepsStartingOffsetPlusOffsetValue()
        {
            var target = new GameObject("target");
            target.transform.position = new Vector3(1, 0, 0);
            var go = new GameObject("follower");
            go.SetActive(false);
            go.transform.position = new Vector3(0, 2, 0);
            var follow = go.AddComponent<TransformFollowTarget>();
            Set(follow, "objectToFollow", target.transform);
            Set(follow, "ApplyStartingOffset", true);
            Set(follow, "ApplyOffset", true);
            follow.offsetVal.Value = new Vector3(0, 0, 5);
            var smooth = new GameObject("smooth");
            smooth.SetActive(false);
            var lagging = smooth.AddComponent<TransformFollowTarget>();
            Set(lagging, "objectToFollow", target.transform);
            Set(lagging, "smooth", true);
            Set(lagging, "speed", 60f);
            go.SetActive(true);
            smooth.SetActive(true);

            target.transform.position = new Vector3(10, 0, 0);
            Frames.Step();

            Assert.True(go.transform.position == new Vector3(9, 2, 5));
            Assert.True(smooth.transform.position == new Vector3(1, 0, 0));
        }
    }
}
