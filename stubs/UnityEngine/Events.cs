// Plain stand-in for Unity's UnityEngine.Events, written for this project: only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (var l in _listeners.ToArray()) l();
        }
    }
}
