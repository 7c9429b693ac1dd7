using UnityEngine;

/// <summary>
/// The art of the wind rose: the direction sprites (green windward, red leeward, lit for the
/// ship's heading) and the colours of the calendar while the time runs or is paused.
/// </summary>
public class WindsGUISingleton : Singleton<WindsGUISingleton>
{
	public Sprite GreenRoseDirection;
	public Sprite GreenRoseDirectionLit;
	public Sprite RedRoseDirection;
	public Sprite RedRoseDirectionLit;
	public Color SpriteColorUnpaused;
	public Color SpriteColorPaused;
}
