using UnityEngine;

/// <summary>
/// This class holds constant and shared data among event popups.
/// </summary>
public class EventGUISingleton : Singleton<EventGUISingleton>
{
	public Color SelectedTextColor;
	public Color UnselectedTextColor;
	public Color InactiveTextColor;
	/// <summary>
	/// Alpha for the skill and chance sprites and texts of options: Enabled for active or
	/// highlighted options, Disabled for inactive ones.
	/// </summary>
	public float EnabledSpriteAlpha;
	public float DisabledSpriteAlpha;

	// Sprites shared across popups (close button)
	public Sprite CloseActiveSprite;
	public Sprite CloseInactiveSprite;

	// Sprites shared across popups (optios)
	public Sprite SelectedOptionBack;
	public Sprite UnselectedOptionBack;
	public Sprite InactiveOptionBack;

	// Sprites shared across popup2s (icons)
	public Sprite ResourcePopup2Icon;
	public Sprite CrewPopup2Icon;
	public Sprite ShipPopup2Icon;

	// Sprites shared across popup2s (resource backgrounds)
	public Sprite ResourceSlotPopup2Inactive;
	public Sprite ResourceSlotPopup2Active;

	// Optional sprites
	public Sprite QuestPopup2Icon;

	protected EventGUISingleton()
	{
	}
}
