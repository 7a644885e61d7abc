/*
 * Invoke stores value under key in ParserManager's SceneVariables, where IfNode later compares
 * against it by key.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#ba1c78")]
    [NodeWidth(200)]
    [CreateNodeMenu("Set Variable")]
    public class SetVariableNode : StateNode
    {
        public string key;
        public string value;

        public override void Invoke()
        {
            StaticInstance<ParserManager>.Instance.SceneVariables[key] = value;
        }
    }
}
