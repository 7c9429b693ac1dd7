/*
 * A key-toggled debug panel that moves the game's current date by a day, month or year. Update
 * flips the visibility flag, but not while any KeyboardInputManager reports the user is typing.
 * While visible, OnGUI draws the box and its six buttons each frame. A click writes the new day,
 * month and year back into the shared GameDB time and fires a quest event so listeners can react.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using UnityEngine;
using UnityEngine.UI;

public class NavigationDebugTab : MonoBehaviour
{
	public KeyCode ShowHideKey;

	private bool showLog = false;
	private GameDB gameDB;

	void Start ()
	{
		// Cached once here; OnGUI reads CurrentTime through this reference every frame the panel
		// is shown.
		gameDB = Singleton<LevelManager>.Instance.gameDB;
	}

	void Update ()
	{
        if (Input.GetKeyDown(ShowHideKey))
        {
            KeyboardInputManager[] keyboardInputManagers = FindObjectsOfType<KeyboardInputManager>();
            // Ignores the key press while text is being entered, so typing the key into a field
            // does not open or close the panel.
            if (keyboardInputManagers.FirstOrDefault(k => k.IsUserTyping()) != null)
            {
                return;
            }

            showLog =  !showLog;
        }
    }

	private void OnGUI()
	{
		if (showLog)
		{
			DateTime dateTime = gameDB.CurrentTime.GetDateTime();
			// The button checks are chained with else-if, so at most one date change applies per
			// frame.
			bool dateChanged = false;

			GUI.Box (new Rect (Screen.width - 300, 10, 290, Screen.height - 10), "<b>Navigation Debug Panel</b>");

			//day controls
			if (GUI.Button(new Rect(Screen.width - 295, 40, 80, 30), "-1 Day"))
			{
				// The DateTime is a local copy; nothing changes in the game until the fields are
				// written back below.
				dateTime = dateTime.AddDays(-1);
				dateChanged = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 205, 40, 80, 30), "+1 Day"))
			{
				dateTime = dateTime.AddDays(1);
				dateChanged = true;
			}
			//month controls
			else if (GUI.Button(new Rect(Screen.width - 295, 80, 80, 30), "-1 Month"))
			{
				// AddMonths clamps the day to the target month's length, e.g. March 31 minus one
				// month gives the last day of February.
				dateTime = dateTime.AddMonths(-1);
				dateChanged = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 205, 80, 80, 30), "+1 Month"))
			{
				dateTime = dateTime.AddMonths(1);
				dateChanged = true;
			}
			//year controls
			else if (GUI.Button(new Rect(Screen.width - 295, 120, 80, 30), "-1 Year"))
			{
				dateTime = dateTime.AddYears(-1);
				dateChanged = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 205, 120, 80, 30), "+1 Year"))
			{
				dateTime = dateTime.AddYears(1);
				dateChanged = true;
			}

			if (dateChanged)
			{
				// Only day, month and year are copied back from the adjusted DateTime.
				gameDB.CurrentTime.Day = dateTime.Day;
				gameDB.CurrentTime.Month = dateTime.Month;
				gameDB.CurrentTime.Year = dateTime.Year;

				// The event is fired after the new date is stored, so handlers read the updated
				// date.
				SimulationEventManager eventManager = GameObject.FindObjectOfType<SimulationEventManager>();
				eventManager.Fire (SimulationEventManager.EventType.UIQuestActive);
			}
		}
	}
}
