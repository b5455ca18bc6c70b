/*
 * Payload classes for window signals sent through MessagePipe. WindowManager handles the push and
 * switch signals, reading the window type, the placement rule from WindowAgressionEntry and an
 * optional existing window that is placed instead of a new instance on most routes. A
 * MonoBehaviour exposing a UnityEvent sits alongside them.
 */
using System;
using JetBrains.Annotations;
using MessagePipe;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Architecture
{
    public class CloseWindowSignal
    {
        public Type typeOfWindowToPush;
        public WindowAgressionEntry WindowAgressionEntry;
        [CanBeNull] public WindowMono instatiatedInstance;
    }
    
    public class PipeSubscriberToNotifierMono : MonoBehaviour
    {
        public UnityEvent TriggeredUE;

        private void Awake()
        {
        }
    }
    
    public class PushWindowSignal
    {
        public Type typeOfWindowToPush;
        public WindowAgressionEntry WindowAgressionEntry;
        public bool onOpenCloseNonImportant;
        [CanBeNull] public WindowMono instatiatedInstance;
    }
    
    public class SwitchWindowSignal
    {
        public Type typeOfWindowToPush;
        public WindowAgressionEntry WindowAgressionEntry;
        public bool dismissibleWindow;
        [CanBeNull] public WindowMono instatiatedInstance;
    }
}
