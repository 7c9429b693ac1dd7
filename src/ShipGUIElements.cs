using System;
using UnityEngine;

/// <summary>
/// The images of one ship type on the shipwright screen.
/// </summary>
[Serializable]
public class ShipGUIElements
{
	public ShipsDB.ShipType ShipType;
	public Sprite Image;
	public Sprite SmallImage;
}
