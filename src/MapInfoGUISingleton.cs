/*
 * Describes one tooltip line or icon state for the map info panel; MapInfoGUISingleton holds the
 * full table that MapInfoGUIManager searches.
 */
using System;
using UnityEngine;

[Serializable]
public class MapInfoItem
{
	/// <summary>
	/// Items are matched on EntrySlot, the selector they belong to, and on EntryIndex and
	/// EntryActive, the state that selector found.
	/// </summary>
	public int					EntryIndex;
	public bool					EntryActive;
	public int					EntrySlot;
				
	public string				Text;
	public Color				TextColor;
				
	public bool					HasWarning;
}

public class MapInfoGUISingleton : Singleton<MapInfoGUISingleton>
{
	public MapInfoItem[]		Items;
	public Sprite				WarningIcon;

	protected MapInfoGUISingleton() {}
}
