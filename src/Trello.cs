/*
 * A minimal Trello REST client that runs as coroutines on a caller's MonoBehaviour. Initialization
 * looks up the board by name among the member's boards, then finds the named list on that board or
 * creates it, and stores both ids; DoneInit then clears init so waiters stop. Board and list names
 * come from TrelloReporter.instance on first read. Cards are posted to the cards endpoint with
 * name and description as escaped query parameters to the found or created list, after waiting until
 * the board and list ids are assigned.
 * Responses are read with regular expressions rather than a JSON parser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

namespace Architecture
{
    public class Trello
    {
        public string apiKey;
        public string apiToken;
        private string _boardNameToUse;

        /// <summary>
        /// Read lazily, so a value set on the reporter component after construction is still used;
        /// the first non-null value read is cached.
        /// </summary>
        public string BoardNameToUse
        {
            get
            {
                if (_boardNameToUse == null)
                {
                    _boardNameToUse = TrelloReporter.instance.boardNameToUse;
                }

                return _boardNameToUse;
            }
            set => _boardNameToUse = value;
        }

        public readonly string boardsRequest = "https://api.trello.com/1/members/me/boards";

        private string currentBoardId;
        /// <summary>
        /// Built on each read, so it reflects currentBoardId at that moment.
        /// </summary>
        public string SingleBoardRequest => "https://api.trello.com/1/boards/" + currentBoardId;
        public string CreateAListOnBoardRequest => "https://api.trello.com/1/boards/" + currentBoardId + "/lists";

        private string _listName;

        public string ListName
        {
            get
            {
                if (_listName == null)
                {
                    _listName = TrelloReporter.instance.listName;
                }

                return _listName;
            }
            set => _listName = value;
        }

        private string currentListId;

        public string CreateCardOnListRequest => "https://api.trello.com/1/cards";


        public Trello(string apiKey, string apiToken)
        {
            this.apiKey = apiKey;
            this.apiToken = apiToken;
        }

        /// <summary>
        /// init is non-null from StartInitiating until DoneInit runs at the end of the lookup
        /// chain, and Initialized becomes true at that same point.
        /// </summary>
        public bool Initialized;
        public Coroutine init;
        public bool IsInitiating => init != null;

        public void StartInitiating(MonoBehaviour owner)
        {
            // init holds the Initializing coroutine, which ends after one frame; IsInitiating
            // stays true until DoneInit sets init to null, not until that coroutine ends.
            init = owner.StartCoroutine(Initializing(owner));
        }


        public IEnumerator Initializing(MonoBehaviour owner)
        {
            Initialized = false;
            // Once a board id is known, later runs skip the boards request and only check the list
            // again.
            if (currentBoardId == null)
            {
                // The nested callbacks keep the order: the list lookup needs currentBoardId,
                // because SingleBoardRequest is built from it.
                owner.StartCoroutine(GetCurrentBoard(() =>
                {
                    owner.StartCoroutine(CheckIfListExistsOnBoardAndCreateIfDoesnt(() => { DoneInit(); }));
                }));
                Debug.Log("no board  ");
            }
            else
            {
                owner.StartCoroutine(CheckIfListExistsOnBoardAndCreateIfDoesnt(() => { DoneInit(); }));
                Debug.Log("with board  ");
            }

            Debug.Log("Initializing  " + IsInitiating);
            yield return new WaitForEndOfFrame();
        }

        private void DoneInit()
        {
            Initialized = true;
            init = null;
        }

        private string BuildUrl(string apiRequest)
        {
            // Key and token travel as query parameters, so callers append any further parameters
            // with &.
            return apiRequest + "?key=" + apiKey + "&token=" + apiToken;
        }

        public IEnumerator GetCurrentBoard(Action onComplete = null)
        {
            using UnityWebRequest request = UnityWebRequest.Get(BuildUrl(boardsRequest));
            yield return request.SendWebRequest();
            // Takes the first id value after the name that matches BoardNameToUse in the raw JSON
            // text; with no match the id is set to null, so the next initialization asks again.
            Match match = Regex.Match(request.downloadHandler.text, ".name.:." + BoardNameToUse + "..*?(?:.id.:.(.*?(?=\")))");
            AssignCurrentBoardID(match.Success ? match.Groups[1].Value : null);
            Debug.Log("currentboardId" + match.Groups[1].Value);

            onComplete?.Invoke();
        }

        public IEnumerator CheckIfListExistsOnBoardAndCreateIfDoesnt(Action onComplete = null)
        {
            using UnityWebRequest request = UnityWebRequest.Get(BuildUrl(SingleBoardRequest + "/lists"));
            yield return request.SendWebRequest();
            MatchCollection match =
                Regex.Matches(request.downloadHandler.text, ".id.:.([^\"]*?(?=.,.name.:." + ListName + ".))");
            L.og(request.downloadHandler.text + " is a downloaded board in checkiflistexists" + match.Count);
            if (match.Count < 1)
            {
                // Started as a separate coroutine on the reporter and not awaited: onComplete
                // below runs at once, and currentListId is set later, when the create response
                // arrives.
                TrelloReporter.instance.StartCoroutine(CreateListOnBoard(ListName));
                Debug.Log("creating list");
            }
            else
            {
                AssignCurrentListOnBoard(match[0].Groups[1].Value);
                Debug.Log("list existing ");
            }

            onComplete?.Invoke();
        }


        public IEnumerator CreateListOnBoard(string listName)
        {
            string postData = null;
            using UnityWebRequest request =
                UnityWebRequest.PostWwwForm(BuildUrl(CreateAListOnBoardRequest) + "&name=" + listName, postData);
            yield return request.SendWebRequest();

            // The first id in the response is stored as the current list's id; a failed create
            // leaves it null, so cards wait for the list.
            Match match = Regex.Match(request.downloadHandler.text, ".id.:\\s*.(.*?(?=.,))");
            AssignCurrentListOnBoard(match.Success ? match.Groups[1].Value : null);
        }


        public IEnumerator CreateCardOnList(TrelloCard card, Action onComplete = null)
        {
            string postData = null;

            // Checks once per frame until the board id and the list id are assigned.
            while (currentBoardId == null || currentListId == null)
            {
                yield return new WaitForEndOfFrame();
            }

            // Escaping keeps spaces, & and # in the user's text from breaking the query string; a
            // null field becomes empty.
            string cardName = Uri.EscapeDataString(card.name ?? "");
            string cardDesc = Uri.EscapeDataString(card.desc ?? "");
            // The logged URL has no key or token, because BuildUrl is not applied to it.
            L.og(CreateCardOnListRequest + "?idList=" + currentListId + "&name=" + cardName + "&desc=" + cardDesc);
            using UnityWebRequest request =
                UnityWebRequest.PostWwwForm(
                    BuildUrl(CreateCardOnListRequest) + "&idList=" + currentListId + "&name=" + cardName + "&desc=" + cardDesc,
                    postData);

            Debug.Log("Creating card  ");
            yield return request.SendWebRequest();
            Debug.Log("DoneCreating card  ");

            // Runs once the request has completed, whatever its response status.
            onComplete?.Invoke();
        }

        private void AssignCurrentListOnBoard(string id)
        {
            currentListId = id;
        }

        private void AssignCurrentBoardID(string id)
        {
            currentBoardId = id;
        }
    }
}
