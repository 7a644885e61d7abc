/*
 * Pairs emoji sprites with audio clips by index across two parallel lists. Both methods change the
 * two lists together, so their lengths stay equal. RemoveAt throws on an out-of-range index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDARIX
{
    [CreateAssetMenu(fileName="Emoji Sfx Container", menuName="Emoji Sfx Container")]
    public class EmojiSfxContainer : ScriptableObject
    {
        public List<Sprite> emojis = new List<Sprite>();
        public List<AudioClip> clips = new List<AudioClip>();

        public void DeleteItem(int index)
        {
            emojis.RemoveAt(index);
            clips.RemoveAt(index);
        }

        public void AddItem()
        {
            emojis.Add(null);
            clips.Add(null);
        }
    }
}
