using System;
using UnityEngine;

/// <summary>
/// One tooltip text; ID is the hash of its key (string.GetHashCode).
/// </summary>
[System.Serializable]
public class TooltipString
{
	public int ID;
	public string Text;
}
