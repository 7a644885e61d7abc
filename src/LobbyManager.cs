/*
 * Once the lobby is Loaded, each frame polls every LobbyButton the player is on, skipping locked
 * ones. An unlock-all button raises MaxLevel to the level count and refreshes every button's lock.
 * Any other button opens its level, and only once.
 */
using QualaTec;
using UnityEngine;

namespace CYDARIX
{
    public class LobbyManager : StaticInstance<LobbyManager>
    {
        private bool _isOpeningLevel;

        private void Update()
        {
            if (_isOpeningLevel || GameManager.Instance.State != State.Loaded) return;
            var buttons = FindObjectsOfType<LobbyButton>();
            foreach (var button in buttons)
            {
                if (!button.isPlayerOn || button.isLocked) continue;
                if (button.isUnlockEverythingButton)
                {
                    if (LevelManager.Instance.LevelCount <= GameManager.Instance.MaxLevel) continue;
                    GameManager.Instance.MaxLevel = LevelManager.Instance.LevelCount;
                    foreach (var b in buttons) b.UpdateIsLocked();
                }
                else
                {
                    // This is set before OpenLevel so that later frames stop polling while the
                    // fade and reload run.
                    _isOpeningLevel = true;
                    GameManager.Instance.OpenLevel(button.level);
                    return;
                }
            }
        }
    }
}
