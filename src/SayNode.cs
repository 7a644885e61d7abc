/*
 * Dialogue line node with side, bubble and emoji settings. Init creates a 2 × 4 sprite grid only
 * if none exists.
 */
using System;
using UnityEngine;
using XNode;

namespace CYDARIX
{
	[NodeWidth(450)]
	[CreateNodeMenu("Say")]
	[NodeTint("#658f0a")]
	public class SayNode : StateNode
	{
		public bool isRight;
		public Sprite[,] Emojis;

        protected override void Init() {
            if (Emojis == null) {
                Emojis = new Sprite[2, 4];
            }

            base.Init();
        }

        [Range(0.5f, 3f)]
		public float emojiWaitAmountMult = 1f;

        public bool autoBubbleDirection = true;
	}
}
