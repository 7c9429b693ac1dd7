using System;

// A clickable element of a GUI manager: the name of its GUIType and its GUI ID (GUIManager.Buttons)
[Serializable]
public class ButtonInfo
{
	public string ButtonName;
	public int Index;
}
