/*
 * Holds references used to show a holy emoji: holder, sprite renderers and animator.
 */
using DG.Tweening;
using UnityEngine;

namespace CYDARIX
{
    public class HolyEmoji : MonoBehaviour
    {
        public Transform holder;
        public SpriteRenderer emojiSpriteRenderer;
        public SpriteRenderer shineEffect;
        public Animator anim;
    }
}
