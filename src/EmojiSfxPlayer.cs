/*
 * Plays the audio clip that pairs with an emoji sprite: the sprite's index in container.emojis
 * picks the clip at the same index, and an unknown sprite plays nothing.
 */
using UnityEngine;

namespace CYDARIX
{
    public class EmojiSfxPlayer : Singleton<EmojiSfxPlayer>
    {
        [SerializeField] private EmojiSfxContainer container;
        [SerializeField] private AudioSource audioSource;
        
        public void PlaySound(Sprite emoji)
        {
            var index = container.emojis.IndexOf(emoji);
            if (index != -1)
            {
                audioSource.clip = container.clips[index];
                audioSource.Play();
            }
        }
        
    }
}
