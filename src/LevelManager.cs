/*
 * Singleton that switches scenes by LevelType, using the Levels list to map each type to a build
 * index. Load, unload and save notices go first to the scene's LevelBehaviour and then to this
 * manager's own listeners. Awake keeps a deep copy of gameDB so that ResetDB can restore it later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : Singleton<LevelManager> {
	
	public enum LevelType {
		MainMenu,
		Navigation,
		Harbor,
		Loading,
		TestLevel,
		NoLevel
	}

	[System.Serializable]
	public class Level {
		public LevelType Type;
		public int Index;
	}
	public List<Level> Levels;
	public LevelType DefaultLevel;

	public GameDB gameDB;
	public GameStaticDB gameStaticDB;
	public CombatSpecs CombatSpecs;
	public SwitchPhaseManager LoadSaveManager;

	public List<GameObject> RegisteredToLevelLoaded;
	public List<GameObject> RegisteredToLevelUnloaded;
	public List<GameObject> RegisteredToGameSaving;

	public string NewGameSaveFilePath;
	public string TutorialSaveFilePath;

	[System.NonSerialized]
	public AsyncOperation AsyncLevelLoading;

	LevelType CurrentLevel;
	object[] initialGameDB;

	protected LevelManager () {}

	void GetCurrentLevel() {
		LevelBehaviour[] activeLevels = FindObjectsOfType<LevelBehaviour>();

		// With several LevelBehaviours, this warns and uses whichever one is found first.
		if(activeLevels.Length > 1) {
			Debug.LogWarning("More than one active level");
		} else if(activeLevels.Length == 0) {
			CurrentLevel = LevelType.NoLevel;
			return;
		}

		CurrentLevel = activeLevels[0].levelType;
	}

	void Awake() {
		// Taken before any level loads, so ResetDB returns gameDB to its starting state.
		initialGameDB = Utils.DeepCopyAbstract(gameDB);

		GetCurrentLevel();

		if(CurrentLevel == LevelType.NoLevel) {
			// No scene level is present, so DefaultLevel is loaded without unload notices.
			LoadLevel(DefaultLevel, false, true, false);
		} else {
			NotifyLevelLoaded();
		}
	}

	[ContextMenu("Reset DB")]
	public void ResetDB() {
		Utils.DeepPasteAbstract(ref gameDB, initialGameDB);
	}
	
	public void NotifyLevelLoaded() {
		var levelBehavior = FindObjectOfType<LevelBehaviour>();
		levelBehavior.NotifyLevelLoaded();

		// While on the Loading level, only the scene's own listeners hear about the load.
		if(CurrentLevel != LevelType.Loading) {
			foreach(GameObject go in RegisteredToLevelLoaded) {
				if(go.activeInHierarchy)
					go.SendMessage("OnLevelLoaded");
			}
		}
	}

	public void NotifyLevelUnloaded() {
		var levelBehavior = FindObjectOfType<LevelBehaviour>();
		levelBehavior.NotifyLevelUnloaded();

		foreach(GameObject go in RegisteredToLevelUnloaded) {
			if(go.activeInHierarchy)
				go.SendMessage("OnLevelUnloaded");
		}
	}

	public void NotifyGameSaving() {
		var levelBehavior = FindObjectOfType<LevelBehaviour>();
		levelBehavior.NotifyGameSaving();

		foreach(GameObject go in RegisteredToGameSaving) {
			if(go.activeInHierarchy)
				go.SendMessage("OnBeforeGameSaving");
		}
	}

	public void SwitchLevel(LevelType level) {
		LoadSaveManager.SwitchLevel(level);
	}

	public void LoadLevel(LevelType level, bool force = false, bool notifyUnload = true, bool async = false) {
		StartCoroutine(LoadLevelInternal(level, force, notifyUnload, async));
	}

	/// <summary>
	/// Nothing yields after the early exit, so this runs to the end inside StartCoroutine. A type
	/// of NoLevel, or one missing from Levels, changes nothing.
	/// </summary>
	IEnumerator LoadLevelInternal(LevelType level, bool force = false, bool notifyUnload = true, bool async = false) {
		if(level == CurrentLevel && !force)
			yield break;

		if(level != LevelType.NoLevel) {
			foreach(Level l in Levels) {
				if(l.Type == level) {
					if(CurrentLevel != LevelType.NoLevel && notifyUnload) {
						// Sent before the scene is replaced, so listeners still see the outgoing
						// level.
						NotifyLevelUnloaded();
					}

					if(async) {
						AsyncLevelLoading = SceneManager.LoadSceneAsync(l.Index);
					} else {
						SceneManager.LoadScene(l.Index, LoadSceneMode.Single);
					}

					// Set as soon as loading starts, even for async loads. Their progress is
					// exposed through AsyncLevelLoading.
					CurrentLevel = level;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reloads without any unload notices. Returns false when there is no current level or it has
	/// no mapping.
	/// </summary>
	public bool ReloadLevel() {
		if(CurrentLevel != LevelType.NoLevel) {
			foreach(Level l in Levels) {
				if(l.Type == CurrentLevel) {
					SceneManager.LoadScene(l.Index, LoadSceneMode.Single);
					return true;
				}
			}			
		}

		return false;
	}

	public void ResetAndLoadLevel(LevelType level) {
		// The file reset and the switch request come before gameDB is restored from the snapshot.
		LoadSaveManager.ResetLastLoadedFile();
		SwitchLevel(level);
		ResetDB();
	}

	public LevelType CurrentLevelType {
		get { return CurrentLevel; }
	}
}
