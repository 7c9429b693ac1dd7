using UnityEngine;

/// <summary>
/// The art and colours of the calendar bar: the paused and levelling-up labels, the game speed,
/// menu and sea buttons in each state.
/// </summary>
public class NavigationCalendarSingleton : Singleton<NavigationCalendarSingleton>
{
	public string TimePausedText;
	public Color TimePausedColor;
	public Sprite TimePausedBack;
	public string LevelingUpText;
	public Color LevelingUpColor;
	public Sprite LevelingUpBack;

	public Sprite GameSpeedBackSelected;
	public Sprite GameSpeedBackHighlight;
	public Sprite GameSpeedBackUnselected;
	public Color GameSpeedColorSelected;
	public Color GameSpeedColorHighlight;
	public Color GameSpeedColorUnselected;

	public Sprite MenuBackSelected;
	public Sprite MenuBackUnselected;
	public Sprite MenuBackDisabled;
	public Color MenuTextColorSelected;
	public Color MenuTextColorUnselected;
	public Color MenuTextColorDisabled;

	public Sprite SeaBackSelected;
	public Sprite SeaBackUnselected;
	public Sprite SeaBackDisabled;
}
