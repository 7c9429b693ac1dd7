using System;
using UnityEngine;

/// <summary>
/// An object's name and description.
/// </summary>
[System.Serializable]
public class ObjectSpec
{
	public ObjectsDB.ObjectType ObjectType;
	public string Name;
	public string Description;
}
