/*
 * Scene-level hub that sends load, unload and save messages to its own listeners, skipping any
 * that are inactive in the hierarchy. On load, it sets up DBUtils with the scene's GameDB and
 * GameStaticDB before messaging. On unload, it messages before shutting DBUtils down, so handlers
 * can still use it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class LevelBehaviour : MonoBehaviour {

	public LevelManager.LevelType levelType;

	public List<GameObject> RegisteredToLevelLoaded;
	public List<GameObject> RegisteredToLevelUnloaded;
	public List<GameObject> RegisteredToGameSaving;

	public void NotifyLevelLoaded() {
		var gameDB = FindObjectOfType<GameDB>();
		var staticDB = FindObjectOfType<GameStaticDB>();
		DBUtils.Instance.Init(gameDB, staticDB);

		foreach(GameObject go in RegisteredToLevelLoaded) {
			if(go.activeInHierarchy)
				go.SendMessage("OnLevelLoaded");
		}
	}

	public void NotifyLevelUnloaded() {
		foreach(GameObject go in RegisteredToLevelUnloaded) {
			if(go.activeInHierarchy)
				go.SendMessage("OnLevelUnloaded");
		}

		DBUtils.Instance.ShutDown();

	}

	public void NotifyGameSaving() {
		foreach(GameObject go in RegisteredToGameSaving) {
			if(go.activeInHierarchy)
				go.SendMessage("OnBeforeGameSaving");
		}
	}

	void Awake () {
		// With no LevelManager yet, build index 0 is added on top of this scene. Otherwise the
		// existing manager sends the load notices.
		if(LevelManager.Instance == null) {
			SceneManager.LoadScene(0, LoadSceneMode.Additive);
		} else {
			LevelManager.Instance.NotifyLevelLoaded();
		}
	}
}
