/*
 * Debug helper that draws a text field on screen. Whenever its contents change, it writes the text
 * into the TooltipText of every TooltipComponent found on active GameObjects.
 */
using System;
using UnityEngine;

public class TooltipTest : MonoBehaviour
{
	string tooltipString = "Type tooltip text here";

	void SetStringToAllTooltips()
	{
		// Scans every active GameObject each time it runs, which happens only when the text
		// changes.
		UnityEngine.Object[] tooltips = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		foreach(UnityEngine.Object tooltip in tooltips)
		{
			GameObject gameObject = tooltip as GameObject;
			if(gameObject != null)
			{
				TooltipComponent tooltipComponent = gameObject.GetComponent<TooltipComponent>();
				if(tooltipComponent != null)
					tooltipComponent.TooltipText = tooltipString;
			}
		}
	}

	void OnGUI()
	{
		string oldString = tooltipString;
		// A 300 by 50 field, centered horizontally and placed 200 pixels above the screen's
		// middle.
		tooltipString = GUI.TextField(new Rect(Screen.width*0.5f-150f, Screen.height*0.5f-200f, 300f, 50f), 
		                              tooltipString);

		// Pushing only on change avoids rescanning the scene on every OnGUI call.
		if(tooltipString != oldString)
			SetStringToAllTooltips();
	}
}
