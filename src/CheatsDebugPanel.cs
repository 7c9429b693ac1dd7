/*
 * Debug panel, toggled by a key, that lists every public static method of Cheats as a grid of
 * buttons drawn with immediate-mode GUI. Picking one opens a form with one text value per
 * parameter; the method is then invoked by reflection and its returned string is shown. OnGUI
 * switches between the list and the form on currentCheat, where -1 means no cheat is chosen.
 * ToggleGUI resets it to -1 on every toggle, so the form is only reached after a button click has
 * set up paramValues.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Object = UnityEngine.Object;

public class CheatsDebugPanel : MonoBehaviour
{
	public int Rows;
	public int Columns;
	public KeyCode OpenCloseKey;
	public GameObject Overlay;

	private List<MethodInfo> cheats;
	private string[] paramValues;

	private int currentCheat;
	private bool panelOpened;
	private string lastResult;
	private string lastTooltip;

	void Awake()
	{
		cheats = typeof(Cheats).GetMethods(BindingFlags.Public | BindingFlags.Static).ToList();
	}
	
	private void DrawCheatList()
	{
		GUILayout.BeginVertical();
		for (int i = 0; i < Rows; i++)
		{
			GUILayout.BeginHorizontal();
			for (int j = 0; j < Columns; j++)
			{
				// Row-major position: with Columns = 3, row 1 column 2 gives index 5. Only the
				// first Rows * Columns cheats get a button, and cells past the end of the list are
				// left empty.
				int index = j + i * Columns;
				if (index >= cheats.Count)
					continue;

				if (GUILayout.Button(cheats[index].Name))
				{
					currentCheat = index;
					// One text slot per parameter, reset to empty so the form starts blank for the
					// newly picked cheat.
					paramValues = new string[cheats[currentCheat].GetParameters().Length];
					for (int p = 0; p < paramValues.Length; p++)
					{
						paramValues[p] = string.Empty;
					}
					lastTooltip = string.Empty;
				}
			}
			
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUI.color = Color.red;
		GUILayout.Label(lastResult);
		GUI.color = Color.white;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	private void DrawCheatParams()
	{
		ParameterInfo[] parameters = cheats[currentCheat].GetParameters();
		CheatParametersAttribute attribute = (CheatParametersAttribute)Attribute.GetCustomAttribute(cheats[currentCheat], typeof(CheatParametersAttribute));

		GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 300, Screen.height * 0.5f - 200, 600, 400));

		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		for (int i = 0; i < parameters.Length; i++)
		{
			string tooltip = null;
			if (attribute != null && i < attribute.possibleValues.Length)
				tooltip = attribute.possibleValues[i];

			GUILayout.BeginVertical();

			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (tooltip != null)
			{
				GUILayout.Label(new GUIContent(parameters[i].Name, tooltip));
			}
			else
			{
				GUILayout.Label(parameters[i].Name);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			paramValues[i] = GUILayout.TextField(paramValues[i]);

			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Call " + cheats[currentCheat].Name))
		{
			object[] args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				// Each typed string is converted to the parameter's declared type, so typing 5 for
				// an int parameter passes the integer 5.
				args[i] = Convert.ChangeType(paramValues[i], parameters[i].ParameterType);
			}

			// Static methods are invoked with a null target; the return value is cast to string
			// and shown in red under the list.
			lastResult = (string)cheats[currentCheat].Invoke(null, args);

			currentCheat = -1;
		}
		if (GUILayout.Button("Cancel"))
		{
			currentCheat = -1;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		// Show tooltip for label
		if (!string.IsNullOrEmpty(lastTooltip))
			GUILayout.Label(lastTooltip);

		// GUI.tooltip is read on Repaint and drawn on the next pass above, so the hint lags one
		// frame. An empty tooltip never overwrites it, so it stays until another cheat is picked.
		if (Event.current.type == EventType.Repaint && !string.IsNullOrEmpty(GUI.tooltip))
			lastTooltip = GUI.tooltip;


		GUILayout.EndVertical();

		GUILayout.EndArea();
	}

	private void OnGUI()
	{
		if (!panelOpened)
			return;

		if (currentCheat == -1)
		{
			DrawCheatList();
		}
		else
		{
			DrawCheatParams();
		}
	}

	private void ToggleGUI()
	{
		currentCheat = -1;
		lastResult = string.Empty;
		
		panelOpened = !panelOpened;
		Overlay.SetActive(panelOpened);
	}

	private void Update()
	{
		if (Input.GetKeyDown(OpenCloseKey))
		{
			KeyboardInputManager[] inputs = FindObjectsOfType<KeyboardInputManager>();
			KeyboardInputManager userInput = inputs.FirstOrDefault(k => k.IsUserTyping());
			
			// toggle only if the user is not editing any input field somewhere
			if (userInput != null)
				return;
			
			ToggleGUI();
		}
	}
}
