/*
 * Invoke finds the NPC registered under label through ParserManager and starts the player's net
 * catch on its Human, passing endAfterCatch.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#ba1c78")]
    [NodeWidth(300)]
    [CreateNodeMenu("Start Catch")]
    public class StartCatch : StateNode
    {
        public string label;
        public bool endAfterCatch = true;

        public override void Invoke()
        {
            StaticInstance<Player>.Instance.netController.StartCatch(
                StaticInstance<ParserManager>.Instance.GetNpcByLabel(label).human, endAfterCatch);
        }
    }
}
