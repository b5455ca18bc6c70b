/*
 * Tracks actions that block the game and reports when the last one finishes. AddAction registers a
 * provider and subscribes to its Finished event. When a finishing action empties the list,
 * ActionsFinished fires, and every one-shot callback queued by ActivateOrSubscribeToAllFinished
 * runs once and is discarded. The lists are static but created in Initialize, so nothing may add
 * actions or read InProgress before Initialize runs.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace Architecture
{
    public class GlobalActionBlocker : IInitializable
    {
        private static List<IGlobalActionBlockerActionProvider> ActiveActions { get; set; }

        public static Action<IGlobalActionBlockerActionProvider> ActionRemoved;
        public static Action ActionsFinished;
        public static List<Action> FinishedSubscribers;

        public void Initialize()
        {
            ActiveActions = new List<IGlobalActionBlockerActionProvider>();
            FinishedSubscribers = new List<Action>();
        }

        public void AddAction(IGlobalActionBlockerActionProvider action)
        {
            // Duplicates are ignored, so Finished is subscribed at most once per action.
            if (!ActiveActions.Contains(action))
            {
                ActiveActions.Add(action);
                action.Finished += OnActionFinished;
            }
        }

        private void OnActionFinished(IGlobalActionBlockerActionProvider action)
        {
            RemoveAction(action);

            // E.g. with actions A and B active, A finishing leaves one behind and fires nothing; B
            // finishing empties the list and fires both notifications.
            if (ActiveActions.Count <= 0)
            {
                ActionsFinished?.Invoke();
                FinishedSubscribers?.ForEach(e => e?.Invoke());
                FinishedSubscribers?.Clear();
            }
        }

        public void RemoveAction(IGlobalActionBlockerActionProvider action)
        {
            // Also called directly to cancel an action; that path raises ActionRemoved but never
            // the all-finished notifications, even when the list empties.
            ActiveActions.Remove(action);
            action.Finished -= OnActionFinished;
            ActionRemoved?.Invoke(action);
        }

        public bool IsActionActive(IGlobalActionBlockerActionProvider action)
        {
            return ActiveActions.Contains(action);
        }

        public static bool InProgress => ActiveActions.Count > 0;

        public static void ActivateOrSubscribeToAllFinished(Action callback)
        {
            // Runs the callback at once when nothing blocks; otherwise queues it once, with
            // duplicates found by delegate equality.
            if (!InProgress)
            {
                callback?.Invoke();
            }
            else
            {
                if (!FinishedSubscribers.Contains(callback))
                    FinishedSubscribers.Add(callback);
            }
        }
    }
}
