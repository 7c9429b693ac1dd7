/*
 * Holds the inspector-set texts, checkbox, arrow, confirm and reset sprites, and idle/highlight
 * colours for the main menu options screen, reached through
 * Singleton<MainMenuOptionsGUISingleton>.Instance.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuOptionsGUISingleton : Singleton<MainMenuOptionsGUISingleton>
{
	public string[]		AutosaveActiveTexts;
	public string[]		AutosaveInactiveTexts;
	public string[]		OnOffActiveTexts;
	public string[]		OnOffInactiveTexts;
	public Sprite		CheckboxActiveIdle;
	public Sprite		CheckboxActiveHighlight;
	public Sprite		CheckboxInactiveIdle;
	public Sprite		CheckboxInactiveHighlight;
	public string		ResolutionText;
	public Sprite		ArrowIdle;
	public Sprite		ArrowHighlight;
	public Color		HotkeyActiveTextColor;
	public Color		HotkeyInactiveTextColor;
	public Sprite		ConfirmIdle;
	public Sprite		ConfirmHighlight;
	public Color		ConfirmTextIdle;
	public Color		ConfirmTextHighlight;
	public Sprite		ResetIdle;
	public Sprite		ResetHighlight;
	public Color		ResetTextIdle;
	public Color		ResetTextHighlight;

	/// <summary>
	/// The protected constructor keeps other code from creating instances with new, so the values
	/// are read through the singleton instance.
	/// </summary>
	protected MainMenuOptionsGUISingleton() {}
}
