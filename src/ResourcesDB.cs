using System;
using UnityEngine;

/// <summary>
/// The merchant's resources table.
/// </summary>
[System.Serializable]
public class ResourcesDB
{
	public ResourceInfo[] Resources;
}
