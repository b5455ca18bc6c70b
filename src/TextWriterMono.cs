/*
 * Reveals text into a TextMeshPro field one character at a time. A repeating TextUpdate tick runs
 * charactersPerSec times a second for the component's life, but writes only while TypeAsync has
 * put the writer in TYPING. Each tick reveals one more character, in plain or rich-tag mode, and
 * the last one calls StopWithTimerAsync. That sets STOP, which ends TypeAsync's wait, shows the
 * whole text and raises FinishedWriting, then raises FinishedTimerCallback after secTimerCallback
 * seconds unless cancelled.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace Architecture
{

    public class TextWriterMono : MonoBehaviour
    {
        /// <summary>
        /// Range limits only the inspector. SetSettings and SetMsPerCharacter can write any value,
        /// and Update picks it up.
        /// </summary>
        [Range(50, 200)][SerializeField] float charactersPerSec = 100;
        [SerializeField] TextMeshProUGUI textfield;
        [SerializeField] bool wrapJump = false;
        [SerializeField] RichTagTextParser richTagTextParserMono;
        [SerializeField] bool richTagSupport;
        [SerializeField] int secTimerCallback = 3;

        string _initialTextToWrite;
        private int _characterIndex;


        /// <summary>
        /// Overwritten, not added to, by each TypeAsync call.
        /// </summary>
        public Action FinishedWriting;
        public Action FinishedTimerCallback;

        CancellationTokenSource _writingCts;
        CancellationTokenSource _timerCts;

        [SerializeField] HTMLCharCollection richWriterCollectionOfTextToWrite;

        [SerializeField] TextWriterMethod writingMethod;

        /// <summary>
        /// Rich-mode state: leftTextPart collects the revealed characters with their tags, and
        /// remainingText holds the bare characters not yet revealed.
        /// </summary>
        string leftTextPart = "";

        string remainingText;

        [SerializeField]
        TextWriterStatus _status;

        float lastSetInvokeRepeating;
        float lastTimeLetter;

        [TextArea(5, 50)] public string testingString;
        public bool assignOnInspectorChange;

        private void OnValidate()
        {
            // Runs on every inspector change, so with the flag set, each edit restarts typing of
            // testingString.
            if (assignOnInspectorChange && richTagTextParserMono != null) Assign();
            if (richTagTextParserMono == null)
                Debug.LogError("Lacks rich tag parsing component. Add component. ", this);
        }

        [ContextMenu("Assign")]
        public void Assign()
        {
            richWriterCollectionOfTextToWrite = richTagTextParserMono.ProcessHTMLCharCollection(testingString);
            TypeAsync(testingString, wrapJump).Forget();
        }

        [ContextMenu("cancel token")]
        public void Cancel()
        {
            // Cancelling the writing token makes IsTyping false, so ticks stop and a waiting
            // TypeAsync ends. The field keeps its partial text.
            _writingCts.CancelDisposeEx();
            _writingCts = null;
        }

        void Awake()
        {
            if (richTagTextParserMono == null)
                richTagTextParserMono = GetComponent<RichTagTextParser>();
        }

        void OnDestroy()
        {
            _writingCts?.CancelDisposeEx();
            _timerCts?.Cancel();
        }

        void Start()
        {
            lastSetInvokeRepeating = charactersPerSec;
            RestartTextUpdateInvoke();
        }

        void Update()
        {
            // A changed rate, from the inspector or the setters, restarts the tick on the next
            // frame.
            if (charactersPerSec != lastSetInvokeRepeating)
                RestartTextUpdateInvoke();
        }

        void RestartTextUpdateInvoke()
        {
            CancelInvoke(nameof(TextUpdate));
            lastSetInvokeRepeating = charactersPerSec;
            // The interval is seconds per character; for example, 100 gives 0.01 s.
            InvokeRepeating(nameof(TextUpdate), 0f, 1 / charactersPerSec);
        }

        private void SetTextToWrite(string text)
        {
            _initialTextToWrite = text;
            // Every new text starts from its first character. Plain mode reads _initialTextToWrite
            // directly, so only rich mode prepares anything here.
            _characterIndex = 0;
            switch (writingMethod)
            {
                case TextWriterMethod.INSTANT:
                    break;
                case TextWriterMethod.TYPEWRITER:
                    if (richTagSupport)
                    {
                        leftTextPart = "";
                        remainingText = "";
                        richWriterCollectionOfTextToWrite = null;

                        // Parses tags into one entry per visible character. Without wrapJump,
                        // their bare characters also seed remainingText.
                        richWriterCollectionOfTextToWrite =
                            richTagTextParserMono.ProcessHTMLCharCollection(text);

                        if (!wrapJump)
                        {
                            foreach (var c in richWriterCollectionOfTextToWrite)
                            {
                                remainingText += c.character;
                            }
                        }
                    }

                    break;
            }
        }

        void TextUpdate()
        {
            // The tick runs for the component's whole lifetime; only the TYPING status with an
            // uncancelled writing token lets it write.
            if (!IsTyping())
                return;
            switch (writingMethod)
            {
                case TextWriterMethod.INSTANT:
                    // INSTANT shows the full text on the first tick.
                    StopWithTimerAsync(default).Forget();
                    break;
                case TextWriterMethod.TYPEWRITER:
                    if (!richTagSupport)
                        TypePlainUpdate();
                    else
                        TypeRichUpdate();
                    break;
            }
        }

        private void TypePlainUpdate()
        {
            bool IsLastCharacter() => _characterIndex >= _initialTextToWrite.Length;
            // The index rises before the check. For "Hi!", the ticks show "H", then "Hi", and the
            // third tick stops, letting StopWithTimerAsync write the full string.
            _characterIndex++;
            if (IsLastCharacter())
            {
                StopWithTimerAsync(default).Forget();
                return;
            }
            string outputString = _initialTextToWrite.Substring(0, _characterIndex); // whole string
            // With wrapJump only the revealed prefix is written. Otherwise the unrevealed tail
            // follows it through WrapInColorTag, so the field always holds the whole text.
            if (wrapJump)
                textfield.SetText(outputString);
            else
                textfield.SetText(outputString +
                                   _initialTextToWrite[_characterIndex..].WrapInColorTag("00000000"));
        }

        private void TypeRichUpdate()
        {
            string outputString = "";

            // Read before the index moves, so the first tick reveals entry 0.
            var currentCollectionCharacter = richWriterCollectionOfTextToWrite[_characterIndex];

            // Compares against the final entry, so the tick that writes it also stops the writer.
            bool IsLastCharacter() => currentCollectionCharacter == richWriterCollectionOfTextToWrite.Last();

            if (currentCollectionCharacter != null)
            {
                if (wrapJump)
                    outputString = leftTextPart += currentCollectionCharacter.GetCharacterWithWrappedTags();
                else
                {
                    remainingText =
                        remainingText.ReplaceFirst(currentCollectionCharacter.character.ToString(), "");
                    leftTextPart += currentCollectionCharacter.GetCharacterWithWrappedTags();
                    // Revealed part with tags, then TMPEx.GetAlphaTag("00"), then the rest, so the
                    // whole text stays in the field.
                    outputString = leftTextPart + TMPEx.GetAlphaTag("00") + remainingText;
                }
            }

            textfield.SetText(outputString);
            _characterIndex++;

            if (IsLastCharacter())
                StopWithTimerAsync(default).Forget();
        }

        public async UniTask TypeAsync(string text, bool wrappingJump, Action finishedWriting = default,
            Action finishedWritingTimer = default, CancellationToken token = default)
        {
            // Null or empty text returns at once and leaves any current typing running.
            if (string.IsNullOrEmpty(text)) return;
            FinishedWriting = finishedWriting;
            FinishedTimerCallback = finishedWritingTimer;
            // Cancelling the previous writing token ends an earlier TypeAsync that is still
            // waiting with OperationCanceledException. Cancelling the pending finish timer keeps
            // its callback from firing.
            _writingCts?.CancelDisposeEx();
            _writingCts = this.LinkMonoTokenWithEx(token);
            _timerCts?.Cancel();
            textfield.SetText("");
            SetTextToWrite(text);
            _status = TextWriterStatus.TYPING;
            // Completes when typing stops, via the tick or StopWithTimerAsync; cancelling the
            // token, Cancel or destroy ends the wait and the typing.
            await UniTask.WaitUntil(() => _status != TextWriterStatus.TYPING, cancellationToken: _writingCts.Token);
        }

        public async UniTask StopWithTimerAsync(CancellationToken token, string overrideFinishString = null,
            bool triggerFinishWritingCallback = true)
        {
            // Replaces any running timer, so only the latest stop can raise FinishedTimerCallback.
            _timerCts?.Cancel();
            _timerCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            _status = TextWriterStatus.STOP;
            textfield.SetText(string.IsNullOrEmpty(overrideFinishString) ? _initialTextToWrite : overrideFinishString);

            if (triggerFinishWritingCallback)
                FinishedWriting?.Invoke();
            // TimerAsync yields true when cancelled, so FinishedTimerCallback fires only after the
            // full delay, for example 3 s with secTimerCallback at 3.
            if (!await TimerAsync())
                FinishedTimerCallback?.Invoke();
        }

        private async UniTask<bool> TimerAsync()
        {
            return await UniTask.Delay(TimeSpan.FromSeconds(secTimerCallback), cancellationToken: _timerCts.Token)
                .SuppressCancellationThrow();
        }

        public void SetSecTimerCallback(int sec)
        {
            secTimerCallback = sec;
        }

        public void SetSettings(int timePerChar, bool wrappingJump, int secondsTimerCallback)
        {
            charactersPerSec = timePerChar;
            wrapJump = wrappingJump;
            secTimerCallback = secondsTimerCallback;
        }

        bool IsAllowedToWriteNextChar()
        {
            // Only STOP and PAUSE block writing; TYPING and any other status allow it.
            return (_status) switch
            {
                TextWriterStatus.STOP => false,
                TextWriterStatus.PAUSE => false,
                _ => true
            };
        }

        public bool IsTyping()
        {
            // Needs both a live, uncancelled writing token and TYPING status, so this is false
            // before the first TypeAsync.
            if (_writingCts == null ||
                _writingCts.IsCancellationRequested) return false;
            return _status == TextWriterStatus.TYPING;
        }

        public void SetMsPerCharacter(float newMs)
        {
            // Stored as characters per second; Update restarts the tick at that rate.
            charactersPerSec = newMs;
        }
    }
}
