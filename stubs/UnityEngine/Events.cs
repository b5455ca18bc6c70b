// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners;

        private List<UnityAction> Listeners => _listeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        public void RemoveAllListeners() => _listeners?.Clear();

        /// <summary>
        /// Only runtime listeners are called here, while Unity's UnityEvent.Invoke also calls the
        /// persistent listeners serialized from the inspector.
        /// </summary>
        public void Invoke()
        {
            if (_listeners == null) return;
            foreach (var call in _listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners;

        private List<UnityAction<T0>> Listeners => _listeners ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);

        public void RemoveAllListeners() => _listeners?.Clear();

        public void Invoke(T0 arg0)
        {
            if (_listeners == null) return;
            foreach (var call in _listeners.ToArray()) call(arg0);
        }
    }
}
