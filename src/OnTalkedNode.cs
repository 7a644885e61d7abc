/*
 * Flow node with a sprite grid; Init creates a 1 × 2 grid only when none exists, then runs base
 * initialization.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#3099c9")]
    [NodeWidth(300)]
    [CreateNodeMenu("On Talked")]
    public class OnTalkedNode : StateNode {
        public Sprite[,] Emojis;

        protected override void Init() {
            if (Emojis == null) {
                Emojis = new Sprite[1, 2];
            }
            base.Init();
        }
    }
}
