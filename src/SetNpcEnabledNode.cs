/*
 * Flow node storing an enabled flag and a label string.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#658f0a")]
    [NodeWidth(230)]
    [CreateNodeMenu("Set Npc Enabled")]
    public class SetNpcEnabledNode : StateNode
    {
        public bool enabled;
        public string label;
    }
}
