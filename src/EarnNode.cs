/*
 * A graph node that, when invoked, passes its earnedEmoji to the shared InventoryManager instance.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [CreateNodeMenu("Earn")]
    [NodeTint("#d4c528")]
    public class EarnNode : StateNode 
    {
        public Sprite earnedEmoji;

        public override void Invoke()
        {
            StaticInstance<InventoryManager>.Instance.EarnEmoji(earnedEmoji);
        }
    }
}
