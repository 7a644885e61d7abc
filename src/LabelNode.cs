/*
 * Graph node holding a label string, empty by default, with no ports.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#f542bc")]
    [NodeWidth(150)]
    [CreateNodeMenu("Label")]
    public class LabelNode : Node
    {
        public string label = "";
    }
}
