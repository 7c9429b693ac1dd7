/*
 * Holds the sprites, text colours, format patterns and special-save labels that LoadSaveGUIManager
 * reads through the singleton instance to draw slots, scroll, delete and load/save buttons in
 * their idle, highlight or disabled states.
 */
using UnityEngine;

public class LoadSaveGUISingleton : Singleton<LoadSaveGUISingleton>
{
	public Sprite SlotIdle;

	public Sprite SlotHighlight;

	public Sprite ScrollIdle;

	public Sprite ScrollHighlight;

	public Sprite ScrollDisabled;

	public Sprite DeleteIdle;

	public Sprite DeleteHighlight;

	public Sprite LoadSaveIdle;

	public Sprite LoadSaveHighlight;

	public Sprite LoadSaveDisabled;

	public Color TextColorIdle;

	public Color TextColorHighlight;

	public Color TextColorDisabled;

	public string NamePattern;

	public string DatePattern;

	public string PlaceTimePattern;

	public string QuickSaveSpecialText;

	public string AutoSaveSpecialText;

	public string IronmanSaveSpecialText;

	protected LoadSaveGUISingleton()
	{
	}
}
