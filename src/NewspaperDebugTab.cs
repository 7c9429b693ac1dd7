/*
 * Toggles an on-screen debug panel that steps the newspaper date by one month or one year. Start
 * seeds the month and year from the game's current time. On each step the new pair is stored, the
 * harbor manager is asked for that month's history issue, and every newspaper GUI component is
 * marked dirty so it redraws.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class NewspaperDebugTab : MonoBehaviour
{
	public KeyCode ShowHideKey;

	public NewspaperGUIManager NewspaperGUI;
	public NewspaperHarborManager NewspaperManager;

	private bool showLog;

	private GameDB gameDB;

	private int currentMonth;
	private int currentYear;

	void Start()
	{
		gameDB = Singleton<LevelManager>.Instance.gameDB;

		currentMonth = gameDB.CurrentTime.Month;
		currentYear = gameDB.CurrentTime.Year;
	}

	void Update()
	{
		if (Input.GetKeyDown(ShowHideKey))
		{
			var keyboards = FindObjectsOfType<KeyboardInputManager>();

			// The key is ignored while any keyboard input manager reports that the user is typing.
			if ( keyboards.FirstOrDefault(k => k.IsUserTyping()) == null)
			{
				showLog = !showLog;
			}
		}
	}

	void OnGUI()
	{
		if (showLog)
		{
			// Day 1 keeps month arithmetic simple: December 1 plus one month gives January 1 of
			// the next year.
			var newDate = new DateTime(currentYear, currentMonth, 1);
			bool changed = false;

			GUI.Box(new Rect(Screen.width - 300, 10, 290, Screen.height - 10), "<b>Newspaper Debug Panel</b>");

			if (GUI.Button(new Rect(Screen.width - 295, 80, 80, 30), "-1 Month"))
			{
				newDate = newDate.AddMonths(-1);
				changed = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 205, 80, 80, 30), "+1 Month"))
			{
				newDate = newDate.AddMonths(1);
				changed = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 295, 120, 80, 30), "-1 Year"))
			{
				newDate = newDate.AddYears(-1);
				changed = true;
			}
			else if (GUI.Button(new Rect(Screen.width - 205, 120, 80, 30), "+1 Year"))
			{
				newDate = newDate.AddYears(1);
				changed = true;
			}

			if (changed)
			{
				currentMonth = newDate.Month;
				currentYear = newDate.Year;

				NewspaperManager.UpdateHistoryIssue(currentMonth, currentYear);
				NewspaperGUI.SetAllComponentsDirty();
			}
		}
	}
}
