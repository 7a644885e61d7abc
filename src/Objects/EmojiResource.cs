/*
 * Asset that lazily loads every sprite under a Resources folder and hands out random picks from
 * it.
 */
using UnityEngine;

namespace CYDARIX.Objects
{
    [CreateAssetMenu]
    public class EmojiResource : ScriptableObject
    {
        /// <summary>
        /// Not serialized, so each loaded instance fills it on first access.
        /// </summary>
        private Sprite[] _emojis;
        public Sprite[] Emojis
        {
            get
            {
                // An empty result is reloaded on every access.
                if (_emojis == null || _emojis.Length == 0)
                {
                    FillEmojis();
                }
                return _emojis;
            }
        }

        public void FillEmojis()
        {
            _emojis = Resources.LoadAll<Sprite>("Emojis");
        }

        public Sprite GetRandomEmoji()
        {
            // Needs at least one loaded sprite, because the upper bound of Random.Range is
            // exclusive.
            return Emojis[Random.Range(0, Emojis.Length)];
        }

        /// <summary>
        /// Picks are independent, so duplicates can occur; a length of 0 gives an empty array.
        /// </summary>
        public Sprite[] GetRandomEmojiArray(int length = 4)
        {
            Sprite[] emojis = new Sprite[length];
            for (int i = 0; i < emojis.Length; i++)
            {
                emojis[i] = GetRandomEmoji();
            }
            return emojis;
        }
    }
}
