/*
 * Runs the game's top-level flow as a state machine. Start enters Loading, which opens either the
 * lobby or the level chosen before the last reload. Loaded fades the fader out, and Win raises
 * MaxLevel and reloads into the lobby. OpenLevel and Win both go through Reload, which runs the
 * fader's FadeIn and reloads the Game scene by index. Because the reload resets instance fields,
 * the pick is kept in the static _chosenLevel. OnAfterStateChanged listeners hear each change
 * before the switch acts on it.
 */
using System;
using CYDARIX.MiniGames;
using QualaTec;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CYDARIX
{
    public class GameManager : StaticInstance<GameManager>
    {
        /// <summary>
        /// The event is raised before the switch below, so a listener sees the new State before the
        /// load, fade or reload for it has begun. Because it is static, subscribers stay attached
        /// across scene reloads until they unsubscribe.
        /// </summary>
        public static event Action<State> OnAfterStateChanged;
        public State State { get; private set; }
        public HolyEmoji holyEmoji;
        [SerializeField] private CircleFader fader;

        /// <summary>
        /// The level picked in the lobby; kept across the Game scene reload. 0 is the lobby.
        /// </summary>
        private static int _chosenLevel;
        /// <summary>
        /// Holds the level shown in the current scene, copied from _chosenLevel in Loading. Win
        /// reads it to compute the next unlock.
        /// </summary>
        private int _playedLevel;

        /// <summary>
        /// The value is stored in PlayerPrefs, so it persists between sessions. It reads as 1 until
        /// anything is saved.
        /// </summary>
        public int MaxLevel
        {
            get => PlayerPrefs.GetInt("MaxLevel", 1);
            set => PlayerPrefs.SetInt("MaxLevel", value);
        }

        private void Start()
        {
            ChangeState(State.Loading);
        }

        public void ChangeState(State state)
        {
            State = state;
            Debug.Log("State: " + state);
            OnAfterStateChanged?.Invoke(state);

            switch (state)
            {
                case State.Loading:
                    // The pick is consumed here: after this, any reload not preceded by OpenLevel
                    // lands in the lobby.
                    _playedLevel = _chosenLevel;
                    _chosenLevel = 0;
                    if (_playedLevel == 0)
                        LevelManager.Instance.LoadLobby();
                    else
                        LevelManager.Instance.LoadLevel(_playedLevel);
                    break;
                case State.Loaded:
                    fader.FadeOut();
                    break;
                case State.Win:
                    // Winning level 3 with MaxLevel 3 stores 4. Winning level 1 again keeps Max(3,
                    // 2) = 3, so replays never lower progress.
                    MaxLevel = Mathf.Max(MaxLevel, _playedLevel + 1);
                    _chosenLevel = 0;
                    Reload();
                    break;
            }
        }

        public void OpenLevel(int level)
        {
            // Static, so the value survives the scene reload that Reload triggers and is read by
            // the next Loading.
            _chosenLevel = level;
            Reload();
        }

        private void Reload()
        {
            // The scene load is handed to the fader as its callback rather than run at once.
            fader.FadeIn(() => SceneManager.LoadScene(LevelManager.GameSceneIndex));
        }
    }
}
