using UnityEngine;
using Steamworks;

/// <summary>
/// Starts the Steam session when the integration is enabled, runs its callbacks each frame and
/// shuts it down with the object. Initialized tells the rest of the game whether Steam is up.
/// </summary>
public class SteamManager : MonoBehaviour {

	public bool EnableSteamIntegration;

	private static SteamManager instance;

	public static bool Initialized {
		get { return instance != null && instance.initialized; }
	}

	private bool initialized;

	void Awake() {
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		if(!EnableSteamIntegration) {
			return;
		}
		initialized = SteamAPI.Init();
		if(!initialized) {
			Debug.LogError("SteamAPI.Init() failed.");
		}
	}

	void Update() {
		if(initialized) {
			SteamAPI.RunCallbacks();
		}
	}

	void OnDestroy() {
		if(instance != this) {
			return;
		}
		instance = null;
		if(initialized) {
			SteamAPI.Shutdown();
			initialized = false;
		}
	}
}
