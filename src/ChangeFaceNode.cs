/*
 * Declares a graph node holding an eye value, a mouth value and a keepChanges flag.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [CreateNodeMenu("Change Face")]
    [NodeTint("#658f0a")]
    [NodeWidth(300)]
    public class ChangeFaceNode : StateNode
    {
        public Eyes eye;
        public Mouths mouth;
        public bool keepChanges;
    }
}
