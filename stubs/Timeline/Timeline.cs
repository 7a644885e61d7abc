// Plain stand-in for Unity's cutscene timeline and playables, written for this project: only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public struct Playable { }

    public interface INotification { }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    public class PlayableAsset : ScriptableObject { }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        public double time;
        public event Action<PlayableDirector> stopped;
        private bool _playing, _started;

        public void Play()
        {
            if (_playing) return;
            time = 0;
            _playing = true;
            _started = false;
        }

        public void Stop()
        {
            if (!_playing) return;
            _playing = false;
            stopped?.Invoke(this);
        }

        void Update()
        {
            if (!_playing) return;
            var tl = playableAsset as TimelineAsset;
            double end = tl ? tl.duration : 0, from = _started ? time : -1;
            _started = true;
            time = Math.Min(time + Time.deltaTime, end);
            if (tl)
            {
                foreach (var m in tl.markers.Where(m => m && m is INotification && m.time > from && m.time <= time).OrderBy(m => m.time).ToArray())
                {
                    foreach (var r in GetComponents<INotificationReceiver>())
                    {
                        if (_playing) r.OnNotify(default, (INotification)m, null);
                    }
                }
            }
            if (time >= end) Stop();
        }
    }
}

namespace UnityEngine.Timeline
{
    public class Marker : ScriptableObject
    {
        public double time;
    }

    public class SignalEmitter : Marker, Playables.INotification { }

    public class TimelineAsset : Playables.PlayableAsset
    {
        public double fixedDuration;
        /// <summary>
        /// In this stub the duration is always fixedDuration. In Unity it follows the timeline's
        /// clips unless the duration mode is set to a fixed length.
        /// </summary>
        public double duration => fixedDuration;
        public List<Marker> markers = new List<Marker>();
    }
}
