using System;
using UnityEngine;

/// <summary>
/// The image of a historical issue (month and year).
/// </summary>
[System.Serializable]
public class ImageHistoricalNews
{
	public int Month;
	public int Year;
	public Sprite Image;
}
