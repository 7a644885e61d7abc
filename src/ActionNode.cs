/*
 * Declares an Action graph node that carries a serialized UnityEvent for authoring.
 */
using UnityEngine;
using UnityEngine.Events;
using XNode;

namespace CYDARIX
{
    [CreateNodeMenu("Action")]
    [NodeTint("#ba1c78")]
    [NodeWidth(300)]
    public class ActionNode : StateNode 
    {
        public UnityEvent action;
    }
}
