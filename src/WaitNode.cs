/*
 * Flow node storing a wait time, limited to 0–4 in the inspector.
 */
using UnityEngine;

namespace CYDARIX {
    [CreateNodeMenu("Wait")]
    [NodeTint("#1cba6b")]
    public class WaitNode : StateNode {
        [Range(0, 4f)] public float time;
    }
}
