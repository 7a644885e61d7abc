/*
 * Declares a camera-focus graph node holding a focus-on-self flag and a label.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [CreateNodeMenu("Focus Camera")]
    [NodeTint("#658f0a")]
    [NodeWidth(230)]
    public class FocusCameraNode : StateNode
    {
        public bool focusOnSelf = false;
        public string label;
    }
}
