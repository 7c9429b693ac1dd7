/*
 * Links a map popup type to the GameObject that shows it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class PopupGUIObject
{
	public MapPopupGUIManager.PopupType	Type;
	public GameObject					GUIObject;
}
