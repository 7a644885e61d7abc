/*
 * Scans this graph's nodes to find its single label and to match spoken emoji input against
 * OnTalkedNode entries.
 */
using System.Reflection.Emit;
using System.Linq;
using UnityEngine;
using XNode;
using CYDARIX.Objects;

namespace CYDARIX
{
    [CreateAssetMenu]
    public class DialogueGraph : NodeGraph
    {
        /// <summary>
        /// Not serialized, so the current node is lost whenever the asset is reloaded.
        /// </summary>
        [System.NonSerialized] public DialogueNode Current;

        private OnTalkedNode[] _onTalkedNodes;

        public string GetLabel()
        {
            var returned = nodes.OfType<LabelNode>().ToArray();
            // Returns null when the graph has no LabelNode. It logs an error and also returns null
            // when there are several, so callers cannot tell the two cases apart by the result.
            if(returned.Length == 0)
            {
                return null;
            }
            if(returned.Length > 1)
            {
                Debug.LogError("There are more than one labels at graph " + name, this);
                return null;
            }
            return returned[0].label;
        }

        public OnTalkedNode MatchNode(Sprite[] input)
        {
            Debug.Log($"Attempting match with an input of {input.Length} length");
            // The node list is rebuilt on each call, so nodes added since the last call are
            // included.
            _onTalkedNodes = nodes.OfType<OnTalkedNode>().ToArray();
            Debug.Log($"Found {_onTalkedNodes.Length} OnTalkedNode nodes out of {nodes.Count}");
            foreach(var node in _onTalkedNodes)
            {
                // The first node in graph order whose emojis compare non-null wins, so when
                // several nodes match, node order decides which one is returned.
                if(Helpers.CompareEmojis(node.Emojis, input) != null)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
