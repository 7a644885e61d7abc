/*
 * Base for single-entry, single-exit dialogue nodes. GetNext follows the one link on exit, which
 * Override keeps to a single connection, and returns null with a log when exit is unconnected.
 * GetValue and Invoke do nothing unless overridden.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    public abstract class StateNode : DialogueNode
    {
        [Input(ShowBackingValue.Never)] public Connection enter;
        [Output(connectionType = ConnectionType.Override)] public Connection exit;

        public override object GetValue(NodePort port)
        {
            return null;
        }

        public override DialogueNode GetNext()
        {
            var exitPort = GetOutputPort("exit");
            if (!exitPort.IsConnected)
            {
                Debug.Log($"StateNode: {name} has no exit connection. Skipping");
                return null;
            }


            return exitPort.Connection.node as DialogueNode;
        }

        public override void Invoke() { }
    }

}
