/*
 * When the app loses focus, pauses the simulation, clears the pause stack and opens the main menu.
 * This is skipped if menus are not allowed or the first GUI object is already active.
 */
using UnityEngine;

public class NavigationAppFocusManager : MonoBehaviour 
{
	public MainMenuGUIManager MainMenuGUI;

	public SimulationEventManager SimEventManager;

	void OnApplicationFocus(bool hasFocus)
	{
		if (!hasFocus && SimEventManager.CanShowMenu() && !MainMenuGUI.GUIObjects[0].activeInHierarchy)
		{
			SimEventManager.SetPause(true);
			SimEventManager.ClearPauseStack();

			MainMenuGUI.ShowGUI();
		}
	}
}
