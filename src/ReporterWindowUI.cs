/*
 * A feedback window that sends the typed text as the description of an unnamed card through
 * TrelloReporter.instance. Clicking send with blank text shows a prompt instead, and either way
 * the input field is cleared. While enabled, it listens for OnReportSend to show a thank-you
 * message, so TrelloReporter.instance must exist before this component is enabled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Architecture
{
    public class ReporterWindowUI : MonoBehaviour
    {
        public TMP_InputField feedbackInputField;
        public TextMeshProUGUI feedbackInputFieldText;
        public Button sendButton;
        public TextMeshProUGUI resultText;

        void Start()
        {
            sendButton.onClick.AddListener(() =>
            {
                // The check uses the input field's text, but the sent body is the display
                // component's parsed text, with rich-text tags stripped.
                if(!CheckIfFeedbackEmpty())
                    TrelloReporter.instance.SendReport(new TrelloCard("", feedbackInputFieldText.GetParsedText()));
                    
                // SetTextWithoutNotify clears the field without firing onValueChanged.
                feedbackInputField.SetTextWithoutNotify("");
            });
        }

        private void OnEnable()
        {
            TrelloReporter.instance.OnReportSend += ReportSendingComplete;
        }

        private void OnDisable()
        {
            TrelloReporter.instance.OnReportSend -= ReportSendingComplete;
        }

        public bool CheckIfFeedbackEmpty()
        {
            if (feedbackInputField.text.Trim() == "" || feedbackInputField.text.Trim() == null)
            {
                Debug.LogWarning("is null");
                FeedbackIsNull();
                return true;
            }

            return false;
        }

        public void FeedbackIsNull()
        {
            resultText.text = "Fill feedback in field below";
        }

        public void ReportSendingComplete()
        {
            resultText.text = "Thank you for your feedback";
        }
    }
}
