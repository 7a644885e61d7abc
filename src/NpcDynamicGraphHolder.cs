/*
 * Scene component exposing its DialogueGraph through IGraphHolder; a missing graph is logged and
 * null is returned.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    public class NpcDynamicGraphHolder : SceneGraph<DialogueGraph>, IGraphHolder
    {
        public DialogueGraph GetGraph()
        {
            if (!graph)
            {
                Debug.LogError($"No graph attacked to {this.name}", this);
            }
            return graph;
        }
    }
}
