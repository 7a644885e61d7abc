/*
 * Fills the keyboard with emoji keys. Each time the game reaches Loaded in a scene with LevelData,
 * the level's custom start emojis are added as keys. EarnEmoji also shows the newly earned emoji
 * on the player before adding its key.
 */
using UnityEngine;

namespace CYDARIX
{
    public class InventoryManager : StaticInstance<InventoryManager>
    {
        protected override void Awake()
        {
            base.Awake();
            GameManager.OnAfterStateChanged += OnStateChanged;
        }

        private void OnDestroy()
        {
            // The event is static, so without this a destroyed manager would stay subscribed after
            // the scene reloads.
            GameManager.OnAfterStateChanged -= OnStateChanged;
        }

        private void OnStateChanged(State state)
        {
            if (state != State.Loaded || !LevelData.Instance) return;
            foreach (var emoji in LevelData.Instance.customStartEmojis)
            {
                KeyboardCanvas.Instance.AddKey(emoji);
            }
        }

        public void EarnEmoji(Sprite emoji)
        {
            Player.Instance.human.ShowHolyItem(emoji);
            KeyboardCanvas.Instance.AddKey(emoji);
        }
    }
}
