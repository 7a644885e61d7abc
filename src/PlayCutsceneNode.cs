/*
 * Flow node whose Invoke hands its TimelineAsset to CutsceneManager's PlayCutscene; the next node
 * comes from StateNode's exit port.
 */
using UnityEngine;
using UnityEngine.Timeline;
using XNode;

namespace CYDARIX {
    [NodeTint("#ba1c78")]
    [NodeWidth(300)]
    [CreateNodeMenu("Play Cutscene")]
    public class PlayCutsceneNode : StateNode {
        public TimelineAsset cutsceneAsset;

        public override void Invoke() {
            StaticInstance<CutsceneManager>.Instance.PlayCutscene(cutsceneAsset);
        }
    }
}
