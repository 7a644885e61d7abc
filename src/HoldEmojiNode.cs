/*
 * Declares a graph node that describes an emoji to hold, with options for player, hand and size.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [NodeTint("#917124")]
    [CreateNodeMenu("Hold Emoji")]
    public class HoldEmojiNode : StateNode
    {
        public bool isPlayer;
        public bool onHand = true;
        public Sprite holdedEmoji;
        public bool changeSize;
        public float sizeMult = 1;
    }
}
