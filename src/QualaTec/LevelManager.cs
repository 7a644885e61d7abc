/*
 * Tracks scenes from build settings and loads levels or the lobby additively. Build index 0 is the
 * game scene and 1 is the lobby, and levels start at index 2 under a 1-based level number. When a
 * LevelData instance already exists, the load calls skip loading and only switch the game state to
 * Loaded. Otherwise a coroutine waits for the additive load to finish and then switches the state.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using QualaTec;
using CYDARIX;

namespace QualaTec
{
	public class LevelManager : StaticInstance<LevelManager>
	{
		private string[] _sceneNames;
		public const int ReservedSceneCount = 2;
		public const string GameScenePath = "Assets/Scenes/Game.unity";
		public const int GameSceneIndex = 0;
		public const int LobbySceneIndex = 1;
		
		/// <summary>
		/// For example, five scenes in build settings give three levels.
		/// </summary>
		public int LevelCount => _sceneNames.Length - ReservedSceneCount;

		protected override void Awake()
		{
			base.Awake();

			GetLevels();
		}

		public void GetLevels(bool debug = false)
		{
			int count = SceneManager.sceneCountInBuildSettings;

			if(debug)
				print($"Scene count is {count}");
			
			_sceneNames = new string[count];
			for(int i = 0; i < count; i++)
			{
				var namePath = SceneUtility.GetScenePathByBuildIndex(i);
				// Only file names are kept, because LoadSceneAsync is given the scene name rather
				// than its path.
				_sceneNames[i] = Path.GetFileNameWithoutExtension(namePath);
				
				if(debug)
					print($"Scene {i} is {_sceneNames[i]}");
			}
		}

		public void LoadLevel(int index)
		{
			if(LevelData.Instance)
			{
				GameManager.Instance.ChangeState(State.Loaded);
				return;
			}
			GetLevels();
			// Level numbers are 1-based after the reserved scenes, so level 1 maps to build index
			// 2 and level 3 maps to index 4.
			int sceneIndex = index - 1 + ReservedSceneCount;
			if(!DoesLevelExists(index))
			{
				Debug.LogError($"Level with index {index} doesn't exist. Add a scene with id {sceneIndex}");
				// An unknown level falls back to level 1, which is build index 2.
				index = 1;
				sceneIndex = 2;
			}

			StartCoroutine(LoadSceneEnum(sceneIndex));
		}

		public void LoadLobby()
		{
			if(LevelData.Instance)
			{
				GameManager.Instance.ChangeState(State.Loaded);
				return;
			}
			StartCoroutine(LoadSceneEnum(LobbySceneIndex));
		}

		/// <summary>
		/// The range accepted is 1 to LevelCount, with both ends included.
		/// </summary>
		public bool DoesLevelExists(int index) => index > 0 && index <= _sceneNames.Length - ReservedSceneCount;

		IEnumerator LoadSceneEnum(int index)
		{
			// Loading is additive, so the game scene already open stays loaded next to the level.
			var asyncLoad = SceneManager.LoadSceneAsync(_sceneNames[index], LoadSceneMode.Additive);
			// Wait until the asynchronous scene fully loads
			while (!asyncLoad.isDone)
			{
				yield return null;
			}
			FindLevelObjects();

			GameManager.Instance.ChangeState(State.Loaded);
		}

		private void FindLevelObjects()
		{
		}
	}
}
