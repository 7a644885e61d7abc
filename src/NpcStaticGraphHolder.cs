using Sirenix.OdinInspector;
using UnityEngine;
/// <summary>
/// Used to debug graphs as holder always would be overrided
/// </summary>
namespace CYDARIX
{
    /// <summary>
    /// Holds a fixed dialogue graph set in the inspector.
    /// </summary>
    public class NpcStaticGraphHolder : MonoBehaviour, IGraphHolder
    {
        [SerializeField] private DialogueGraph graph;

        /// <summary>
        /// Logs an error but still returns the graph, which may be null.
        /// </summary>
        public DialogueGraph GetGraph()
        {
            if (!graph) Debug.LogError($"No graph attacked to {name}", this);
            return graph;
        }
    }
}
