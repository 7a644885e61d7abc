/*
 * Flow node storing an event message string and an integer priority.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#f542bc")]
    [NodeWidth(150)]
    [CreateNodeMenu("On Event")]
    public class OnEventNode : StateNode
    {
        public int priority;
        public string message = "";
    }
}
