/*
 * Serializable name and description for a harbor type; Unknown is -1.
 */
using UnityEngine;

[System.Serializable]
public class HarborTypeDB
{
	public HarborTypeID HarborType;
	public string Name;
	public string Description;

	public enum HarborTypeID
	{
		Unknown = -1,
		City = 0,
		WhalingStation,
		SafeDock
	}
}
