/*
 * Once the game reaches the Loaded state, this gathers every distinct message that OnEventNodes
 * listen for across the parsers ParserManager knows about. Each message is wrapped in a
 * DebugEventExecuter whose ExecuteEvent sends it through ParserManager.SendEvent, in play mode
 * only. The subscribed lambda is kept in a field so OnDestroy can remove the same delegate from
 * GameManager.OnAfterStateChanged.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CYDARIX
{
    public class LevelData : StaticInstance<LevelData>
    {
        [Serializable]
        public class DebugEventExecuter
        {
            public string eventName;

            public DebugEventExecuter(string eventName)
            {
                this.eventName = eventName;
            }

            public void ExecuteEvent()
            {
                if (!Application.isPlaying) return;
                ParserManager.Instance.SendEvent(eventName);
                print($"Sended event {eventName} from debug events");
            }
        }
        public Sprite[] customStartEmojis;
        public DebugEventExecuter[] debugEvents;
        private Action<State> _onStateChanged;

        protected override void Awake()
        {
            base.Awake();
            // The assignment inside the += keeps a reference to the exact delegate, since a new
            // lambda written in OnDestroy would not match and could not be unsubscribed.
            GameManager.OnAfterStateChanged += _onStateChanged = (s) =>
            {
                if (s == State.Loaded)
                {
                    FillDebugEvents();
                }
            };
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }

        public void FillDebugEvents()
        {
            if (!Application.isPlaying) return;

            var res = ParserManager.Instance.GetAllParsersInScene();
            // Example: if one graph listens for "open" and another for "open" and "close",
            // Distinct removes the repeat and two executers are built, one for each message.
            debugEvents = res
                .Select((parser) => 
                    parser.graph.nodes.OfType<OnEventNode>()).SelectMany((x) => x) //Gets all OnEventNode on graph
                .Select((x) => x.message).Distinct() //The messages of the OnEventNodes, without duplicates
                .Select((x) => new DebugEventExecuter(x)).ToArray(); //Convert into DebugEventExecuter
        }

    }
}
