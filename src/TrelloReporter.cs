/*
 * A scene singleton that owns the Trello client and sends feedback cards. Each SendReport runs
 * initialization again, waits until the client has finished initiating, then posts the card and
 * raises OnReportSend. SwitchVisibleState toggles the feedback window.
 */
using UnityEngine;

namespace Architecture
{
    public class TrelloReporter : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; later instances keep running but do not replace it.
        /// </summary>
        public static TrelloReporter instance;

        public string apiKey = "YOUR_TRELLO_API_KEY";
        public string apiToken = "YOUR_TRELLO_API_TOKEN";
        public string boardNameToUse = "VisualNovelModel";
        public string listName = "BUG";
        public ReporterWindowUI ReportWindowUI;

        private Trello trello;
        public delegate void OnReportSendDelegate();
        public OnReportSendDelegate OnReportSend;

        private void Instantiate()
        {
            if (instance != null)
            {
                Debug.Log("TrelloReporter already exists");
                return;
            }

            instance = this;
        }


        private void Awake()
        {
            Instantiate();
        }


        private void Start()
        {
            // Created in Start, so SendReport must not run before this component's Start.
            trello = new Trello(apiKey, apiToken);
        }


        public void SwitchVisibleState()
        {
            ReportWindowUI.gameObject.SetActive(!ReportWindowUI.gameObject.activeSelf);
        }

        public void SendReport(TrelloCard  card)
        {
            StartCoroutine(SendingReport(card));
        }

        private System.Collections.IEnumerator SendingReport(TrelloCard card)
        {
            
            // Every report restarts initialization, which checks the list again even though the
            // board id is cached once found.
            trello.StartInitiating(this);
            // Waits frame by frame on IsInitiating, which clears only when DoneInit runs.
            while (trello.IsInitiating)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("done init  ");
            StartCoroutine(trello.CreateCardOnList(card, () =>
            {
                OnReportSend?.Invoke();
                Debug.Log("report sent ");
            }));
        }
    }
}
