/*
 * Pauses the simulation while a GUI panel set to use the hourglass is shown, and lifts that pause
 * once it closes. UpdateHourglass only raises a flag, and LateUpdate checks it at most once per
 * frame. gameDB comes from OnLevelLoaded, so the check needs a loaded level. hourglassPaused
 * records that this component pushed the pause, so it pops only its own.
 */
using UnityEngine;

public class HourglassManager : MonoBehaviour {

	private SimulationEventManager simEventManager;
	private bool hourglassPaused;
	private bool doUpdate;

	private GameDB gameDB;

	#region Affliction Component
	private void OnLevelLoaded() {
		gameDB = Singleton<LevelManager>.Instance.gameDB;
	}

	private void OnEnable() {
		simEventManager = FindObjectOfType<SimulationEventManager>();
		simEventManager.RegisterTo(OnResume, SimulationEventManager.SimulationEvent.Resumed);
	}

	private void OnDisable() {
		simEventManager.UnregisterTo(OnResume, SimulationEventManager.SimulationEvent.Resumed);
	}
	#endregion

	/// <summary>
	/// If the simulation is resumed while this component holds a pause, its claim is dropped and
	/// the whole pause stack is cleared.
	/// </summary>
	private void OnResume() {
		if (hourglassPaused) {
			hourglassPaused = false;
			simEventManager.ClearPauseStack();
		}
	}

	private bool IsThereAnHourglassGUIActive() {
		if (Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.IsShown() &&
				gameDB.GUIConfig.CaptainHourglassActive) {
			return true;
		}
		if (Singleton<NavigationGUICoordinator>.Instance.JournalGUI.IsShown() &&
				gameDB.GUIConfig.JournalHourglassActive) {
			return true;
		}
		if (Singleton<NavigationGUICoordinator>.Instance.ShipGUI2.IsShown() &&
				gameDB.GUIConfig.ShipHourglassActive) {
			return true;
		}
		return false;
	}

	public void UpdateHourglass() {
		doUpdate = true;
	}

	void LateUpdate() {
		if (doUpdate) {
			if (simEventManager.IsRunning() && IsThereAnHourglassGUIActive()) {
				simEventManager.PushPause(true);
				hourglassPaused = true;
			} else if (!simEventManager.IsRunning() && !IsThereAnHourglassGUIActive() && hourglassPaused) {
				simEventManager.PopPause();
				hourglassPaused = false;
			}
			doUpdate = false;
		}
	}

}
