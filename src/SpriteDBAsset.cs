using System;
using UnityEngine;

/// <summary>
/// A sprite with the ID the sheets use to name it (newspaper images).
/// </summary>
[System.Serializable]
public class SpriteDBAsset
{
	public string ID;
	public Sprite sprite;
}
