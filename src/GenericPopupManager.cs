/*
 * Decides when the captain level-up popups appear and holds the GenericPopup entries whose button
 * events GenericPopupGUIManager invokes. OnCaptainLevelUp shows a popup at once when the level is
 * Navigation, no level-up is in progress and the simulation allows it. Otherwise it sets
 * mustSpawnPopup, and a later conversation end, popup close or Navigation level load retries at
 * the end of the frame. gameDB.LevelingUp marks a level-up in progress: SpawnPopup sets it and a
 * resume clears it. While it is set, a resume with unassigned captain points is cancelled and
 * replaced by a reminder popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GenericPopupManager : MonoBehaviour
{

	public enum PopupType
	{
		CaptainMustLevelUp,
		CaptainLevelUpPointsUnassigned,
		Test,
		EndTutorial,
		DeleteSaveGame,
		OverwriteSaveGame,
		QuitGame,
		CombatRetreat,
		AbandonQuest,
		CancelReport,
		CaptainMustAssignPoints,
		LoadGameDeleteIronman,
		QuitDeleteIronman,
		LootNotTakenPostCombat
	}

	public List<GenericPopup> Popups;

	GenericPopupGUIManager guiManager;
	SimulationEventManager simEventManager;

	GameDB gameDB;

	bool mustSpawnPopup = false;
	/// <summary>
	/// Set on each OnCaptainLevelUp call; it makes SpawnPopup choose CaptainMustAssignPoints
	/// instead of CaptainMustLevelUp.
	/// </summary>
	bool popupFromTraits = false;

	void OnLevelLoaded()
	{
		simEventManager = FindObjectOfType<SimulationEventManager>();
		if(simEventManager != null)
		{
			simEventManager.RegisterTo(OnPrePause, SimulationEventManager.EventType.PRE_PAUSE);
			simEventManager.RegisterTo(OnResume, SimulationEventManager.EventType.RESUME);
			simEventManager.RegisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.RUMOR_CONVERSATION_END);
			simEventManager.RegisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.MERCHANT_CONVERSATION_END);
			simEventManager.RegisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.POPUP_CLOSED);
		}
		
		guiManager = FindObjectOfType<GenericPopupGUIManager>();
		gameDB = Singleton<LevelManager>.Instance.gameDB;

		if(Singleton<LevelManager>.Instance.CurrentLevelType != LevelManager.LevelType.Navigation)
		{
			// A popup that is waiting is dropped on loading any level other than Navigation, not
			// carried over.
			mustSpawnPopup = false;
		}
		else
		{
			CheckSpawnPopupNextFrame();
		}
	}

	void OnLevelUnloaded()
	{
		if(simEventManager != null)
		{
			simEventManager.UnregisterTo(OnPrePause, SimulationEventManager.EventType.PRE_PAUSE);
			simEventManager.UnregisterTo(OnResume, SimulationEventManager.EventType.RESUME);
			simEventManager.UnregisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.RUMOR_CONVERSATION_END);
			simEventManager.UnregisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.MERCHANT_CONVERSATION_END);
			simEventManager.UnregisterTo(CheckSpawnPopupNextFrame, SimulationEventManager.EventType.POPUP_CLOSED);
		}

		guiManager = null;
		simEventManager = null;
	}

	void OnPrePause()
	{
		// Only while leveling up, when the pending pause command is a resume and captain points
		// are still unassigned, is the command cancelled and the reminder shown in its place.
		if(gameDB.LevelingUp && simEventManager.IsResuming() && Singleton<DBUtils>.Instance.HasCaptainPointsUnassigned())
		{
			simEventManager.CancelPauseCommand();
			guiManager.ShowPopup(PopupType.CaptainLevelUpPointsUnassigned);
		}
	}

	void OnResume()
	{
		gameDB.LevelingUp = false;
	}

	void CheckSpawnPopupNextFrame()
	{
		StartCoroutine(CheckSpawnPopup());
	}

	IEnumerator CheckSpawnPopup()
	{
		// The check waits for the end of the frame and then tests the level type again, since the
		// level may have changed since it was queued.
		yield return new WaitForEndOfFrame();

		if(mustSpawnPopup && simEventManager.CanLevelUp() && Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
		{
			SpawnPopup();
		}
	}

	void SpawnPopup()
	{
		gameDB.LevelingUp = true;

		if(popupFromTraits)
		{
			guiManager.ShowPopup(PopupType.CaptainMustAssignPoints);
		}
		else
		{
			guiManager.ShowPopup(PopupType.CaptainMustLevelUp);
		}

		mustSpawnPopup = false;
	}

	public bool CanLevelUpCaptain()
	{
		return gameDB.LevelingUp;
	}

	public void OnCaptainLevelUp(bool fromTraits)
	{
		popupFromTraits = fromTraits;
		// The guiManager check covers calls made before OnLevelLoaded or after OnLevelUnloaded.
		if(guiManager != null && Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation && !gameDB.LevelingUp && simEventManager.CanLevelUp())
		{
			SpawnPopup();
		}
		
		// Example: called in a non-Navigation level, LevelingUp stays false, so the popup is
		// queued and appears when a Navigation level next loads, unless a non-Navigation load
		// clears it first. If SpawnPopup ran just above, LevelingUp is now true and nothing is
		// queued.
		if(!gameDB.LevelingUp)
		{
			mustSpawnPopup = true;
		}
	}

	public bool CanPause()
	{
		// Returns false when no GUI manager was found, so pausing is refused before a level has
		// loaded.
		return guiManager != null && !guiManager.IsPopupActive();
	}

	public void ResetLevelingUp()
	{
		gameDB.LevelingUp = false;
	}

	/// <summary>
	/// ContextMenu makes this callable from the component's context menu in the Unity inspector.
	/// </summary>
	[ContextMenu("Test Popup")]
	void TestPopup()
	{
		guiManager.ShowPopup(PopupType.Test);
	}
}
