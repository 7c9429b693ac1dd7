using System;
using UnityEngine;

/// <summary>
/// The generic popups' texts.
/// </summary>
[System.Serializable]
public class PopupDB
{
	public PopupSpec[] Popups;
}
