using System.Collections.Generic;
using UnityEngine;

namespace CYDARIX
{
    public static class Helpers
    {
        public static void DestroyChildren(Transform t)
        {
            foreach (Transform child in t)
            {
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Reads the emojis row by row, skipping empty slots; returns them when they equal the input
        /// in the same order, else null. An empty input matches nothing.
        /// </summary>
        public static Sprite[] CompareEmojis(Sprite[,] emojis, Sprite[] input)
        {
            if (emojis == null || input == null || input.Length == 0) return null;
            var list = new List<Sprite>();
            foreach (var emoji in emojis)
            {
                if (emoji) list.Add(emoji);
            }
            if (list.Count != input.Length) return null;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != input[i]) return null;
            }
            return list.ToArray();
        }
    }
}
