/*
 * Flow node storing look-at settings only: persist, a target choice from LookAtEnum and a label
 * string.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#658f0a")]
    [NodeWidth(230)]
    [CreateNodeMenu("Look At")]
    public class LookAtNode : StateNode
    {
        public bool persist;
        public LookAtEnum lookOption;
        public string label;

        public enum LookAtEnum
        {
            Player,
            Camera,
            LastTalkingPerson,
            Label
        }

    }
}
