using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mouse cursor of CustomMouseCursor: its frames, shown one after another every Interval
/// seconds, and the hot spot they share.
/// </summary>
[System.Serializable]
public class CustomCursor {
	public CustomMouseCursor.CursorType Type;
	public List<Texture2D> Icons;
	public Vector2 HotSpot;
	public float Interval;
}
