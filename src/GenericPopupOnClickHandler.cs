/*
 * Holds public actions that a GenericPopup's button events can call. Each action passes work on to
 * the popup GUI, the simulation, the popup manager, the tutorial or the navigation GUI, for
 * example closing the popup, unpausing, ending leveling up or refreshing the captain GUI.
 * References are looked up in OnLevelLoaded, so the actions need a loaded level.
 */
using UnityEngine;

public class GenericPopupOnClickHandler : MonoBehaviour
{
	public TutorialManager tutorialManager;

	GenericPopupGUIManager GUIManager;
	SimulationEventManager simEventManager;
	GenericPopupManager popupManager;
	
	void OnLevelLoaded()
	{
		GUIManager = FindObjectOfType<GenericPopupGUIManager>();
		simEventManager = FindObjectOfType<SimulationEventManager>();
		popupManager = FindObjectOfType<GenericPopupManager>();
	}
	
	public void OpenCaptainGUI()
	{
        Singleton<NavigationGUICoordinator>.Instance.OnCaptainSelected(NavigationGUICoordinator.GUIType.Other, false);
	}

	public void UpdateCaptainGUI()
	{
		Singleton<NavigationGUICoordinator>.Instance.CaptainGUI2.SetAllComponentsDirty();
	}

	public void ClosePopup()
	{
		// Closing is deferred: the popup objects stay active until the LateUpdate of
		// GenericPopupGUIManager.
		GUIManager.Hide();
	}

	public void Unpause()
	{
		if(simEventManager.CanPause())
		{
			simEventManager.SetPause(false);
		}
	}

	public void ResetCaptainLevelUp()
	{
		popupManager.ResetLevelingUp();
	}

	public void UpdateGUI()
	{
		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
	}

	public void EndTutorial()
	{
		tutorialManager.EndTutorial();
	}

	public void FireButton1Callback()
	{
		// Passes the call on so the caller given to ShowPopup receives OnPopupButton1.
		GUIManager.FireButton1Callback();
	}

	public void FireButton2Callback()
	{
		GUIManager.FireButton2Callback();
	}
}
