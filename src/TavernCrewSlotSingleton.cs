/**
 * Description: Stores the sprites and texts used by TavernCrewSlotGUIComponents
 */
using UnityEngine;

/// <summary>
/// Shared look for all crew slots, set up in the scene.
/// </summary>
public class TavernCrewSlotSingleton : Singleton<TavernCrewSlotSingleton>
{
	public Sprite ActiveSprite;
	public Sprite HighlightSprite;
	public Sprite InactiveSprite;
	public Color ActiveTextColor;
	public Color InactiveTextColor;
	public string ActiveText;
	public string InactiveText;

	protected TavernCrewSlotSingleton()
	{
	}
}
