/*
 * Checks the typing component, its rich-tag parser and the TextBubble wrapper by building them on
 * new GameObjects, setting private fields with Set and stepping frames. Type passes two counting
 * callbacks: _written rises when a text finishes, and _timer rises when the follow-up timer fires
 * about a second later. Most tests read _field.text after each step to watch characters appear.
 * The bubble tests follow the panel's localScale to watch open, repopulate and hide animations.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Architecture.Tests
{
    public class TextWriterTests : EngineTest
    {
        /// <summary>
        /// Points at the text field of the most recently built writer.
        /// </summary>
        private TextMeshProUGUI _field;
        /// <summary>
        /// _written counts finished texts and _timer counts fired timers, across every Type call in
        /// a test.
        /// </summary>
        private int _written, _timer;

        // A writer on an inactive object: text field, parser and settings set by the host; 60 characters per
        // second gives one tick per default frame.
        private TextWriterMono Writer(GameObject go, TextWriterMethod method, bool rich = false, bool wrapJump = false)
        {
            _field = go.AddComponent<TextMeshProUGUI>();
            go.AddComponent<RichTagTextParser>();
            var writer = go.AddComponent<TextWriterMono>();
            Set(writer, "textfield", _field);
            Set(writer, "writingMethod", method);
            Set(writer, "richTagSupport", rich);
            Set(writer, "wrapJump", wrapJump);
            Set(writer, "charactersPerSec", 60f);
            Set(writer, "secTimerCallback", 1);
            return writer;
        }

        /// <summary>
        /// Activating only after all fields are set means the component's enable-time code sees the
        /// configured values.
        /// </summary>
        private TextWriterMono ActiveWriter(TextWriterMethod method, bool rich = false, bool wrapJump = false)
        {
            var go = new GameObject("Writer");
            go.SetActive(false);
            var writer = Writer(go, method, rich, wrapJump);
            go.SetActive(true);
            return writer;
        }

        private UniTask Type(TextWriterMono writer, string text, CancellationToken token = default) =>
            writer.TypeAsync(text, false, () => _written++, () => _timer++, token);

        [Fact]
        public void InstantShowsTheTextOnTheNextTick()
        {
            var writer = ActiveWriter(TextWriterMethod.INSTANT);
            var task = Type(writer, "Hello <b>you</b>");

            // Nothing appears until the first step, even in INSTANT mode.
            Assert.Equal("", _field.text);
            Assert.True(writer.IsTyping());
            Frames.Step();
            Assert.Equal("Hello <b>you</b>", _field.text);
            Assert.False(writer.IsTyping());
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
            Assert.Equal(1, _written);
            // With a one-second timer at 60 characters per second, it fires within 70 steps.
            Assert.True(Frames.RunUntil(() => _timer == 1, 70));

            // Empty and null texts are ignored, so the earlier text stays.
            Type(writer, "");
            Type(writer, null);
            Frames.Step();
            Assert.Equal("Hello <b>you</b>", _field.text);
        }

        [Fact]
        public void TypewriterTypesOneCharacterPerTickThenCallsBackAfterTheTimer()
        {
            var writer = ActiveWriter(TextWriterMethod.TYPEWRITER);
            var task = Type(writer, "Hello");

            Frames.Step();
            // Unrevealed characters stay in the text inside a fully transparent color tag. That
            // keeps the parsed text the full "Hello" from the first step.
            Assert.Equal("H<color=#00000000>ello</color>", _field.text);
            Frames.Step();
            Assert.Equal("He<color=#00000000>llo</color>", _field.text);
            Assert.Equal("Hello", _field.GetParsedText());
            Assert.True(Frames.RunUntil(() => task.Status != UniTaskStatus.Pending, 10));
            Assert.Equal("Hello", _field.text);
            Assert.Equal((1, 0), (_written, _timer));
            // The timer counts from the end of typing: still 0 after 55 more steps, fired within
            // 10 after that.
            Frames.Run(55);
            Assert.Equal(0, _timer);
            Frames.Run(10);
            Assert.Equal((1, 1), (_written, _timer));
        }

        [Fact]
        public void RichTypingKeepsEachCharactersTags()
        {
            var writer = ActiveWriter(TextWriterMethod.TYPEWRITER, rich: true);
            Type(writer, "<b>Hi</b> <color=red>yo</color>");

            Frames.Step();
            // With rich support, each shown character carries its own tags. The hidden rest
            // follows <alpha=#00> with its tags removed.
            Assert.Equal("<b>H</b><alpha=#00>i yo", _field.text);
            // H, i, the space and y take four steps in total, so after three more steps "y" is
            // shown and only "o" is hidden.
            Frames.Run(3);
            Assert.Equal("<b>H</b><b>i</b> <color=red>y</color><alpha=#00>o", _field.text);
            Frames.Step();
            Assert.Equal("<b>Hi</b> <color=red>yo</color>", _field.text);
            Assert.False(writer.IsTyping());
            Assert.Equal(1, _written);

            // With wrapJump on, the hidden remainder is left out entirely, so after two steps only
            // the wrapped "a" and "b" remain.
            Set(writer, "wrapJump", true);
            Type(writer, "<i>ab</i>c");
            Frames.Run(2);
            Assert.Equal("<i>a</i><i>b</i>", _field.text);
        }

        [Fact]
        public void NewTextOrStopCancelsThePendingTimer()
        {
            var writer = ActiveWriter(TextWriterMethod.TYPEWRITER);
            Type(writer, "One");
            Frames.Run(20);
            Assert.Equal((1, 0), (_written, _timer));
            // The new text cancels the pending timer from "One", so only one timer fires over the
            // next 120 steps.
            Type(writer, "Two");
            Frames.Run(120);
            Assert.Equal((2, 1), (_written, _timer));

            var task = Type(writer, "Three long words");
            Frames.Run(3);
            // Stopping with a text puts that text up at once and ends typing, yet the original
            // task still completes as Succeeded.
            writer.StopWithTimerAsync(default, "Cut").Forget();
            Assert.Equal("Cut", _field.text);
            Assert.False(writer.IsTyping());
            Frames.Run(30);
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
            // A stop without a text shows the full text that was being typed.
            writer.StopWithTimerAsync(default).Forget();
            Assert.Equal("Three long words", _field.text);
            Frames.Run(90);
            // Four finished texts but only two timers: Cut's pending timer was cancelled by the
            // second stop.
            Assert.Equal((4, 2), (_written, _timer));
        }

        [Fact]
        public void CancellingTheCallersTokenCancelOrDestroyEndsTheWaitAndTheTyping()
        {
            var writer = ActiveWriter(TextWriterMethod.TYPEWRITER);
            var cts = new CancellationTokenSource();
            var task = Type(writer, "Words", cts.Token);
            Frames.Step();
            // Cancelling the caller's token cancels the task and freezes the text at its partial
            // state.
            cts.Cancel();
            Frames.Step();

            Assert.Equal(UniTaskStatus.Canceled, task.Status);
            Assert.False(writer.IsTyping());
            Frames.Run(10);
            Assert.Equal("W<color=#00000000>ords</color>", _field.text);

            task = Type(writer, "More");
            Frames.Step();
            // Cancel on the writer behaves the same way as cancelling the token.
            writer.Cancel();
            Frames.Run(10);
            Assert.Equal(UniTaskStatus.Canceled, task.Status);
            Assert.Equal("M<color=#00000000>ore</color>", _field.text);

            task = Type(writer, "Last");
            Frames.Step();
            // Destroying the object also cancels the task. Across all three cases the finished
            // callback never runs.
            UnityEngine.Object.Destroy(writer.gameObject);
            Frames.Run(10);
            Assert.Equal(UniTaskStatus.Canceled, task.Status);
            Assert.Equal(0, _written);
        }

        [Fact]
        public void ParserGivesCharactersWithTheirOpenTags()
        {
            var parser = new GameObject("Parser").AddComponent<RichTagTextParser>();

            // Each character keeps the tags open around it. The stray closing </b> before "y" is
            // dropped, and "color = #FF0000" is written back without spaces.
            var chars = parser.ProcessHTMLCharCollection("<b><i>A</i>B</b> <color = #FF0000>C</color>x</b>y");
            Assert.Equal("AB Cxy", chars.GetTextWithoutTags());
            Assert.Equal("<b><i>A</i></b><b>B</b> <color=#FF0000>C</color>xy", chars.ToString());

            // Nested tags repeat the outer tag around each inner character.
            chars = parser.ProcessHTMLCharCollection("<color=red>a<color=blue>b</color>c</color>");
            Assert.Equal("<color=red>a</color><color=red><color=blue>b</color></color><color=red>c</color>",
                chars.ToString());
        }

        private GameObject _panel;

        /// <summary>
        /// The root stays inactive until both components are configured. _panel is reassigned each
        /// call, so Scale always reads the latest bubble's panel.
        /// </summary>
        private (TextBubble, TextWriterMono) Bubble(string endBehaviour)
        {
            var root = new GameObject("Bubble");
            root.SetActive(false);
            _panel = new GameObject("Panel");
            _panel.transform.SetParent(root.transform);
            var writer = Writer(_panel, TextWriterMethod.TYPEWRITER);
            var bubble = root.AddComponent<TextBubble>();
            Set(bubble, "textBubblePanel", _panel);
            Set(bubble, "textWriterMono", writer);
            Set(bubble, "defaultTypeEndTimerBehaviour", endBehaviour);
            Set(bubble, "speedOfOpenAnimation", 30f);
            Set(bubble, "openAnimationTarget1", new Vector3(1.2f, 1.2f, 1f));
            Set(bubble, "openAnimationTarget2", Vector3.one);
            Set(bubble, "speedOfRepopulationAnimation", 30f);
            Set(bubble, "repopulationAnimationTarget1", new Vector3(0.9f, 0.9f, 1f));
            Set(bubble, "repopulationAnimationTarget2", Vector3.one);
            root.SetActive(true);
            return (bubble, writer);
        }

        private Vector3 Scale => _panel.transform.localScale;

        [Fact]
        public void TypeOpensTheBubbleAndTheTimerHidesIt()
        {
            var (bubble, writer) = Bubble("InstaHide");
            Assert.False(bubble.IsShown());

            bubble.Type("Hello there", () => _written++, () => _timer++);
            Assert.True(bubble.IsShown());
            Frames.Step();
            Assert.True(bubble.IsTyping());
            // Opening overshoots to 1.2 and then settles back to 1 at the set speed.
            Assert.True(Frames.RunUntil(() => Scale == new Vector3(1.2f, 1.2f, 1f), 40));
            Assert.True(Frames.RunUntil(() => Scale == Vector3.one, 40));
            Assert.Equal("Hello there", writer.GetComponent<TextMeshProUGUI>().text);
            Assert.False(bubble.IsTyping());
            Assert.Equal(1, _written);
            Assert.True(bubble.IsShown());

            // With InstaHide, the bubble is hidden once the timer fires, within 70 steps.
            Assert.True(Frames.RunUntil(() => !bubble.IsShown(), 70));
            Assert.Equal(1, _timer);
        }

        [Fact]
        public void TypeOrShowOnAShownBubbleRepopulatesAndStopEndsTyping()
        {
            var (bubble, writer) = Bubble("InstaHide");
            bubble.Type("Hi", null, null);
            Frames.Step();
            // Typing on a bubble that is already shown plays the repopulation dip to 0.9 instead
            // of opening again.
            bubble.Type("Hi there", null, null);
            Assert.True(Frames.RunUntil(() => Scale == new Vector3(0.9f, 0.9f, 1f), 40));
            Assert.True(Frames.RunUntil(() => Scale == Vector3.one, 40));
            Assert.Equal("Hi there", writer.GetComponent<TextMeshProUGUI>().text);

            // Showing a bubble that is already shown plays the same dip.
            bubble.ShowBubble();
            Assert.True(Frames.RunUntil(() => Scale == new Vector3(0.9f, 0.9f, 1f), 40));
            Assert.True(Frames.RunUntil(() => Scale == Vector3.one, 40));

            bubble.Type("A long sentence to type", null, () => _timer++);
            Frames.Run(2);
            // Stop ends typing, but the timer still fires and hides the bubble.
            bubble.Stop();
            Assert.False(bubble.IsTyping());
            Assert.True(Frames.RunUntil(() => !bubble.IsShown(), 70));
            Assert.Equal(1, _timer);
        }

        [Fact]
        public void TimerEndHidesAsConfigured()
        {
            var (smooth, _) = Bubble("SmoothHide");
            // Kept because the next Bubble call replaces _panel.
            var smoothPanel = _panel;
            smooth.Type("Hi", null, () => _timer++);
            Assert.True(Frames.RunUntil(() => _timer == 1, 80));
            Assert.True(smooth.IsShown());
            // With SmoothHide, the panel is already shrinking when the timer fires, while the
            // bubble still reports shown. It ends hidden at zero scale.
            Assert.True(smoothPanel.transform.localScale.x < 0.9f);
            Assert.True(Frames.RunUntil(() => !smooth.IsShown(), 80));
            Assert.True(smoothPanel.transform.localScale == Vector3.zero);

            var (none, _) = Bubble("None");
            none.Type("Hi", null, null);
            // With None, the bubble still stops reporting shown, but its scale stays at 1.
            Assert.True(Frames.RunUntil(() => !none.IsShown(), 100));
            Assert.True(Scale == Vector3.one);
        }
    }
}
