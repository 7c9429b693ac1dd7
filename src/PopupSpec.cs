using System;
using UnityEngine;

/// <summary>
/// Texts of a generic popup: title, description, and the text and tooltip of its two buttons.
/// </summary>
[System.Serializable]
public class PopupSpec
{
	public GenericPopupManager.PopupType Type;
	public string Title;
	public string Description;
	public string[] ButtonsText;
	public string[] ButtonsTooltips;
}
