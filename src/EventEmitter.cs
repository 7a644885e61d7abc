/*
 * A Timeline signal emitter that also carries a named event string.
 */
using UnityEngine.Timeline;

namespace CYDARIX
{
    public class EventEmitter : SignalEmitter
    {
        public string eventName;
    }
}
