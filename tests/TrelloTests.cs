/*
 * Checks TrelloReporter and its ReporterWindowUI against a TrelloServer whose HostMap is placed in
 * UNITY_STUB_HOST_MAP, so the reporter's requests reach that server, as the card assertions show.
 * Each test seeds boards and lists, builds the reporter and window, submits feedback through the
 * send button, then steps frames until cards, lists or the result text match. The fixture owns the
 * server and clears the variable on dispose, so one test's host map does not carry into the next.
 */
using System;
using System.Linq;
using TMPro;
using TrelloStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Architecture.Tests
{
    public class TrelloTests : EngineTest, IDisposable
    {
        private const string Board = "VisualNovelModel";
        /// <summary>
        /// Accepts the same key and token as the reporter and holds two boards, "Other" and Board,
        /// so tests can check which board a card lands on.
        /// </summary>
        private readonly TrelloServer _server = new TrelloServer("key1", "token1", "Other", Board);

        public TrelloTests() => Environment.SetEnvironmentVariable("UNITY_STUB_HOST_MAP", _server.HostMap);

        /// <summary>
        /// Hides the base Dispose, calls it explicitly, then clears the host map and disposes the
        /// server.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Environment.SetEnvironmentVariable("UNITY_STUB_HOST_MAP", null);
            _server.Dispose();
        }

        /// <summary>
        /// Both objects stay inactive while credentials, board, list name and UI references are
        /// assigned, then are activated together. The single frame step lets the reporter start up
        /// before a test sends feedback.
        /// </summary>
        private (TrelloReporter, ReporterWindowUI) Build()
        {
            var host = new GameObject("Reporter");
            host.SetActive(false);
            var reporter = host.AddComponent<TrelloReporter>();
            (reporter.apiKey, reporter.apiToken, reporter.boardNameToUse, reporter.listName) = ("key1", "token1", Board, "Feedback");
            var windowObject = new GameObject("Window");
            windowObject.SetActive(false);
            var window = windowObject.AddComponent<ReporterWindowUI>();
            window.feedbackInputField = new GameObject("Input").AddComponent<TMP_InputField>();
            window.feedbackInputFieldText = new GameObject("InputText").AddComponent<TextMeshProUGUI>();
            // The same TextMeshProUGUI that the blank-feedback test expects to be cleared.
            window.feedbackInputField.textComponent = window.feedbackInputFieldText;
            window.sendButton = new GameObject("Send").AddComponent<Button>();
            window.resultText = new GameObject("Result").AddComponent<TextMeshProUGUI>();
            reporter.ReportWindowUI = window;
            host.SetActive(true);
            windowObject.SetActive(true);
            Frames.Step();
            return (reporter, window);
        }

        /// <summary>
        /// The list is looked up on Board only. "Other" already has a Feedback list, yet a Feedback
        /// list is appended after "To Do" on Board and the card goes there. The card has an empty
        /// name and carries the feedback unchanged, including the percent sign, ampersand and hash.
        /// A second report reuses the list rather than creating another.
        /// </summary>
        [Fact]
        public void FeedbackBecomesACardOnTheReportersListCreatedWhenMissing()
        {
            _server.AddList("Other", "Feedback");
            _server.AddList(Board, "To Do");
            var (reporter, window) = Build();

            window.feedbackInputField.text = "Menu freezes at 50% & #2";
            window.sendButton.onClick.Invoke();
            // The input is cleared as soon as the button is clicked, before any request finishes.
            Assert.Equal("", window.feedbackInputField.text);
            Assert.True(Frames.RunUntil(() => window.resultText.text == "Thank you for your feedback"));
            Assert.Equal(new[] { "To Do", "Feedback" }, _server.Lists(Board));
            Assert.Equal(new[] { ("", "Menu freezes at 50% & #2") }, _server.Cards(Board, "Feedback"));
            Assert.Empty(_server.Cards("Other", "Feedback"));

            reporter.SwitchVisibleState();
            Assert.False(window.gameObject.activeSelf);
            reporter.SwitchVisibleState();
            Assert.True(window.gameObject.activeSelf);

            // Cleared so the wait below can only succeed on the second report's result.
            window.resultText.text = "";
            window.feedbackInputField.text = "Second";
            window.sendButton.onClick.Invoke();
            Assert.True(Frames.RunUntil(() => window.resultText.text == "Thank you for your feedback"));
            Assert.Equal(new[] { "To Do", "Feedback" }, _server.Lists(Board));
            Assert.Equal(new[] { ("", "Menu freezes at 50% & #2"), ("", "Second") }, _server.Cards(Board, "Feedback"));
        }

        /// <summary>
        /// Started against a server without the board, the reporter shows no result for "First"
        /// within 300 frames. Once the host map points at _server, sending "Second" posts both
        /// cards. Sorting by description means the order in which they were posted is not checked.
        /// </summary>
        [Fact]
        public void FeedbackSentBeforeTheBoardIsFoundWaitsAndGoesWithTheNextReport()
        {
            _server.AddList(Board, "To Do");
            using var boardless = new TrelloServer("key1", "token1");
            Environment.SetEnvironmentVariable("UNITY_STUB_HOST_MAP", boardless.HostMap);
            var (_, window) = Build();

            window.feedbackInputField.text = "First";
            window.sendButton.onClick.Invoke();
            Assert.False(Frames.RunUntil(() => window.resultText.text != "", 300));

            Environment.SetEnvironmentVariable("UNITY_STUB_HOST_MAP", _server.HostMap);
            window.feedbackInputField.text = "Second";
            window.sendButton.onClick.Invoke();
            Assert.True(Frames.RunUntil(() => _server.Cards(Board, "Feedback").Length == 2));
            Assert.Equal(new[] { ("", "First"), ("", "Second") }, _server.Cards(Board, "Feedback").OrderBy(c => c.desc));
            Assert.Equal(new[] { "To Do", "Feedback" }, _server.Lists(Board));
            Assert.True(Frames.RunUntil(() => window.resultText.text == "Thank you for your feedback"));
        }

        /// <summary>
        /// Whitespace-only input shows the prompt and clears the text component. It logs no message
        /// starting with "no board" and posts no card within 200 frames.
        /// </summary>
        [Fact]
        public void BlankFeedbackShowsThePromptAndPostsNothing()
        {
            _server.AddList(Board, "Feedback");
            var (_, window) = Build();

            window.feedbackInputField.text = "  \n ";
            window.sendButton.onClick.Invoke();

            Assert.Equal("Fill feedback in field below", window.resultText.text);
            Assert.Equal("", window.feedbackInputFieldText.text);
            Assert.DoesNotContain(Logs, l => l.message.StartsWith("no board"));
            Assert.False(Frames.RunUntil(() => _server.Cards(Board, "Feedback").Length > 0, 200));
        }
    }
}
