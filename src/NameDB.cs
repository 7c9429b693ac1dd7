using System;
using UnityEngine;

/// <summary>
/// One name of a name list (pirate name parts, shipwreck names); ID is its index in the list.
/// </summary>
[System.Serializable]
public class NameDB
{
	public int ID;
	public string Name;
}
