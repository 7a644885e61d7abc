/*
 * Dialogue-graph branch node that compares a scene variable, read from ParserManager's
 * SceneVariables by key, with value. It hands control to the node on its ifTrue or ifFalse port.
 * Both sides are trimmed, so " yes" matches "yes", but the match stays case-sensitive. A missing
 * key counts as false, and an unconnected chosen port makes GetNext return null. Invoke does
 * nothing; the branching happens in GetNext.
 */
using XNode;
using static CYDARIX.SetVariableNode;
using UnityEngine;

namespace CYDARIX
{
    [CreateNodeMenu("If")]
    [NodeWidth(200)]
    [NodeTint("#658f0a")]
    public class IfNode : DialogueNode 
    {
        [Input(backingValue = ShowBackingValue.Never)] public Connection enter;
        [Output(connectionType = ConnectionType.Override)] public Connection ifTrue;
        [Output(connectionType = ConnectionType.Override)] public Connection ifFalse;
        public string key;
        public string value;

        public override object GetValue(NodePort port)
        {
            return null;
        }

        public bool CheckExpression()
        {
            if (!StaticInstance<ParserManager>.Instance.SceneVariables.ContainsKey(key))
            {
                Debug.Log($"There is no key named {key}. Going to false");
                return false;
            }

            var actualKeyValue = StaticInstance<ParserManager>.Instance.SceneVariables[key].Trim();
            Debug.Log($"If node entered with {actualKeyValue} == {value}");

            return actualKeyValue == value.Trim();
        }

        public override DialogueNode GetNext()
        {
            var expression = CheckExpression();
            // Ports are looked up by the field names ifTrue and ifFalse, so renaming those fields
            // breaks the lookup.
            var nextPort = expression ? GetOutputPort("ifTrue") : GetOutputPort("ifFalse");
            if (!nextPort.IsConnected)
            {
                Debug.Log($"The {expression} port of {this} is not connected. Stopping here");
                return null;
            }

            var nextNode = nextPort.Connection.node as DialogueNode;
            Debug.Log($"Exiting {this} from {expression} port");

            return nextNode;
        }

        public override void Invoke()
        {

        }
    }
}
