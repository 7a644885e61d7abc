/*
 * Flow node storing an active flag and a label string.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#658f0a")]
    [NodeWidth(230)]
    [CreateNodeMenu("Set Active")]
    public class SetActiveNode : StateNode
    {
        public bool active;
        public string label;
    }
}
