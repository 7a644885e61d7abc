/*
 * Flow node storing one message string, empty by default.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#f542bc")]
    [NodeWidth(150)]
    [CreateNodeMenu("Send Event")]
    public class SendEventNode : StateNode
    {
        public string message = "";
    }
}
