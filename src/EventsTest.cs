/*
 * Forces one event by ID at start, gathers log strings passed in by callers, and draws them on
 * screen with a button that clears the log and forces the event again.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventsTest : MonoBehaviour
{
	public Events2Manager Manager;

	public string IDEventToTest;

	void Awake ()
	{
		// Created in Awake so AddStringItem works before Start forces the event.
		logItems = new List<string>();
	}

	void Start()
	{
		Manager.ForceEventActivation(IDEventToTest);
	}

	List<string> logItems;
	public void AddStringItem(string log)
	{
		logItems.Add(log);
	}

	void OnGUI()
	{
		GUI.Box(new Rect(Screen.width-400, 10, 380,Screen.height-10), "<b>Event Log</b>");
		for (int i=0;i<logItems.Count;i++)
		{
			GUI.Label(new Rect(Screen.width-395, 40+20*i, 370, 20), logItems[i]);
		}

		if (GUI.Button(new Rect(Screen.width-395, 460, 120, 30), "Restart Event"))
		{
			logItems.Clear();
			Manager.ForceEventActivation(IDEventToTest);
		}
	}
}
