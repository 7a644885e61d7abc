/*
 * Keeps the shared dialogue state: registered NPC graph parsers, objects looked up by their
 * graph's label, and a stack of pending parse requests. Every push and pop is broadcast through
 * OnStackUpdated. It also keeps a tap flag that lasts one frame. SendEvent fans a message out to
 * every registered parser whose graph has a matching OnEventNode, and each such parser makes its
 * own request. SceneVariables and LastTalkedNpc are public state for other scripts to read and
 * write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDARIX
{
    public class ParserManager : StaticInstance<ParserManager>
    {
        public Stack<IRequest> ParsingStack = new Stack<IRequest>();
        public event Action<Stack<IRequest>> OnStackUpdated;
        public Dictionary<string, string> SceneVariables = new Dictionary<string, string>();
        public NpcGraphParser LastTalkedNpc;

        private List<NpcGraphParser> _parsers = new List<NpcGraphParser>();
        private Dictionary<string, GameObject> _labels = new Dictionary<string, GameObject>();

        public bool IsParsing => ParsingStack.Count > 0;
        /// <summary>
        /// True only in the frame the screen is tapped, until OnSkip consumes it.
        /// </summary>
        public bool IsSkipping { get; private set; }

        private void Update()
        {
            // Unity does not fix the order of Update calls across scripts, so a reader whose
            // Update runs before this one misses the tap for that frame.
            if (Input.GetMouseButtonDown(0)) IsSkipping = true;
        }

        private void LateUpdate()
        {
            IsSkipping = false;
        }

        public void OnSkip()
        {
            IsSkipping = false;
        }

        public void AddRequest(IRequest request)
        {
            ParsingStack.Push(request);
            OnStackUpdated?.Invoke(ParsingStack);
        }

        public void PopStack()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so each call must
            // follow a matching AddRequest.
            ParsingStack.Pop();
            OnStackUpdated?.Invoke(ParsingStack);
        }

        public void AddParser(NpcGraphParser parser)
        {
            // Only the list skips duplicates; the label below is registered again on every call.
            if (!_parsers.Contains(parser)) _parsers.Add(parser);
            var label = parser.graph ? parser.graph.GetLabel() : null;
            // A later parser whose graph has the same label replaces the earlier object in
            // _labels.
            if (label != null) AddLabel(label, parser.gameObject);
        }

        public void RemoveParser(NpcGraphParser parser)
        {
            _parsers.Remove(parser);
        }

        /// <summary>
        /// This searches the scene rather than _parsers, so the result can include parsers never
        /// passed to AddParser.
        /// </summary>
        public NpcGraphParser[] GetAllParsersInScene() => FindObjectsOfType<NpcGraphParser>();

        public void AddLabel(string label, GameObject obj)
        {
            _labels[label] = obj;
        }

        public GameObject GetObjectByLabel(string label)
        {
            // The null check matters because Dictionary throws ArgumentNullException on a null
            // key. Unknown labels give null as well.
            return label != null && _labels.TryGetValue(label, out var obj) ? obj : null;
        }

        public Npc GetNpcByLabel(string label)
        {
            var obj = GetObjectByLabel(label);
            // A destroyed object converts to false, so a label whose object was destroyed gives
            // null.
            return obj ? obj.GetComponent<Npc>() : null;
        }

        /// <summary>
        /// Starts every matching OnEventNode, lowest priority first, so the highest ends on top of
        /// the stack and runs first.
        /// </summary>
        public void SendEvent(string message)
        {
            // Parsers that are destroyed or have no graph are skipped. Nodes with priorities 2, 0
            // and 1 are requested in the order 0, 1, 2. OrderBy is stable, so equal priorities
            // keep registration order, then node order.
            var starts = _parsers.Where(p => p && p.graph)
                .SelectMany(p => p.graph.nodes.OfType<OnEventNode>().Where(n => n.message == message)
                    .Select(n => (parser: p, node: n)))
                .OrderBy(x => x.node.priority).ToList();
            foreach (var (parser, node) in starts)
            {
                parser.MakeRequest(node);
            }
        }
    }
}
