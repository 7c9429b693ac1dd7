/*
 * Runs a main-menu options screen: it shows and hides a group of GameObjects, draws each tagged
 * GUI component from the values in OptionsDB.Options, and changes those values when button
 * components report hovers and clicks. Each click handler changes an option and then marks only
 * the affected components dirty by numeric GUI ID. UpdateGUIComponent maps each ID back to a
 * per-component update method. Hotkey rebinding is modal: clicking a hotkey button stores its
 * index in selectedHotkey, which blocks hovers and most clicks, and LateUpdate polls mouse and
 * keyboard input on later frames until a binding is made. Confirm applies and saves the options,
 * Close reloads and reapplies them, and both hand control back to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using UnityEngine;

public class MainMenuOptionsGUIManager : GUIManager
{
	/// <summary>
	/// The integer IDs in UpdateGUIComponent and the SetComponentsDirty calls line up with these
	/// ordinals (0 AutosaveText, 29 HotkeyText, 38 ResetSprite). Inserting or reordering members
	/// would shift every one of those mappings.
	/// </summary>
	public enum MainMenuOptionsGUIType
	{
		AutosaveText,
		AutosaveButton,
		AutosaveButtonIcon,
		ResolutionText,
		ResolutionButton,
		ResolutionButtonIcon,
		ResolutionBar,
		FullscreenText,
		FullscreenButton,
		FullscreenButtonIcon,
		VSyncText,
		VSyncButton,
		VSyncButtonIcon,
		SubtitlesText,
		SubtitlesButton,
		SubtitlesButtonIcon,
		MasterText,
		MasterButton,
		MasterButtonIcon,
		MasterBar,
		FXText,
		FXButton,
		FXButtonIcon,
		FXBar,
		MusicText,
		MusicButton,
		MusicButtonIcon,
		MusicBar,
		HotkeyButton,
		HotkeyText,
		ConfirmSprite,
		ConfirmButton,
		ConfirmText,
		CloseButton,
		CloseText,
		CloseSprite,
		ResetButton,
		ResetText,
		ResetSprite
	}

	/// <summary>
	/// Every entry is activated and deactivated as one group. IsShown reads element 0, so the array
	/// must not be empty.
	/// </summary>
	public GameObject[] GUIObjects;

	public MainMenuGUIManager MainMenuGUI;

	/// <summary>
	/// HandleHotkeySet binds a mouse button only if the selected hotkey's event is listed here. A
	/// mouse press for an event not in this list is ignored and the rebind stays pending.
	/// </summary>
	public OptionsDB.HotkeyEvent[] OnlyMouseEvents;

	/// <summary>
	/// HandleHotkeySet binds a keyboard key only if the selected hotkey's event is listed here. An
	/// event in neither list can never be bound, and selectedHotkey stays set.
	/// </summary>
	public OptionsDB.HotkeyEvent[] OnlyKeyboardEvents;

	private OptionsDB optionsDB;

	/// <summary>
	/// Holds the hovered button's GameObject. Each Update* method compares it by reference to
	/// choose the idle or highlight variant.
	/// </summary>
	private GameObject highlightObject;

	/// <summary>
	/// Set on the frame a hotkey button is clicked. LateUpdate then skips input polling for that
	/// one frame, so input from the selecting frame is not taken as the new binding.
	/// </summary>
	private bool firstFrameHotkeySet;

	/// <summary>
	/// -1 means no rebind is pending. Any other value is a hotkey event ordinal, matched against
	/// HotkeyEntry.Hotkey and the hotkey text components' UIIndex.
	/// </summary>
	private int selectedHotkey = -1;

	/// <summary>
	/// Index into availableResolutions. OnResolutionClick keeps it within [0, Length) by wrapping
	/// around.
	/// </summary>
	private int selectedResolution;

	/// <summary>
	/// Snapshot of Screen.resolutions, taken in Init each time the screen is shown.
	/// </summary>
	private Resolution[] availableResolutions;

	/// <summary>
	/// Activates the objects, then calls Init to re-read the options and clear the highlight and
	/// rebind state before the base class shows the screen.
	/// </summary>
	public override void ShowGUI()
	{
		foreach (GameObject gameObject in this.GUIObjects)
		{
			gameObject.SetActive(true);
		}
		this.Init();
		base.ShowGUI();
	}

	/// <summary>
	/// activeInHierarchy is also false when a parent is inactive, so this reports whether the first
	/// object is actually visible.
	/// </summary>
	private bool IsShown()
	{
		return this.GUIObjects[0].activeInHierarchy;
	}

	/// <summary>
	/// After deactivating the objects it calls MainMenuGUI.OnBack, which hands control back to the
	/// main menu. Both Confirm and Close end here.
	/// </summary>
	public override void HideGUI()
	{
		foreach (GameObject gameObject in this.GUIObjects)
		{
			gameObject.SetActive(false);
		}
		this.MainMenuGUI.OnBack();
		base.HideGUI();
	}

	/// <summary>
	/// True while a rebind is pending. The same -1 check guards most click handlers and OnHover.
	/// </summary>
	public bool IsSettingHotkey()
	{
		return this.selectedHotkey != -1;
	}

	/// <summary>
	/// Each autosave text's UIIndex is an AutosaveType ordinal. Only the text matching the current
	/// setting gets the active string; for example, with Autosave at ordinal 1, only UIIndex 1 is
	/// active.
	/// </summary>
	private void UpdateAutosaveText(MainMenuOptionsTextGUIComponent guiComp)
	{
		if ((int)this.optionsDB.Options.Autosave == guiComp.UIIndex)
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.AutosaveActiveTexts[guiComp.UIIndex]);
		}
		else
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.AutosaveInactiveTexts[guiComp.UIIndex]);
		}
	}

	/// <summary>
	/// Uses the same active/inactive choice as the text, crossed with hover state, giving four
	/// possible checkbox sprites.
	/// </summary>
	private void UpdateAutosaveButton(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		if ((int)this.optionsDB.Options.Autosave == guiComp.UIIndex)
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveHighlight);
		}
		else
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveHighlight);
		}
	}

	/// <summary>
	/// The string array binds to the params object[] parameter, so width and height fill
	/// placeholders {0} and {1}, e.g. 1920 and 1080.
	/// </summary>
	private void UpdateResolutionText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.Change(string.Format(Singleton<MainMenuOptionsGUISingleton>.Instance.ResolutionText, new string[]
		{
			this.optionsDB.Options.ResolutionWidth.ToString(),
			this.optionsDB.Options.ResolutionHeight.ToString()
		}));
	}

	private void UpdateResolutionButtonIcon(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowHighlight);
	}

	/// <summary>
	/// The resolution bar is always drawn with ratio 0, whatever resolution is picked.
	/// </summary>
	private void UpdateResolutionBar(MainMenuOptionsBarGUIComponent guiComp)
	{
		guiComp.SetBarRatio(0f);
	}

	/// <summary>
	/// UIIndex 0 is the "on" choice and 1 is the "off" choice. Fullscreen true lights index 0 and
	/// false lights index 1. The VSync and Subtitles methods use the same rule.
	/// </summary>
	private void UpdateFullscreenText(MainMenuOptionsTextGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.Fullscreen && guiComp.UIIndex == 0) || (!this.optionsDB.Options.Fullscreen && guiComp.UIIndex == 1))
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffActiveTexts[guiComp.UIIndex]);
		}
		else
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffInactiveTexts[guiComp.UIIndex]);
		}
	}

	private void UpdateFullscreenButton(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.Fullscreen && guiComp.UIIndex == 0) || (!this.optionsDB.Options.Fullscreen && guiComp.UIIndex == 1))
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveHighlight);
		}
		else
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveHighlight);
		}
	}

	private void UpdateVSyncText(MainMenuOptionsTextGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.VSync && guiComp.UIIndex == 0) || (!this.optionsDB.Options.VSync && guiComp.UIIndex == 1))
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffActiveTexts[guiComp.UIIndex]);
		}
		else
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffInactiveTexts[guiComp.UIIndex]);
		}
	}

	private void UpdateVSyncButton(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.VSync && guiComp.UIIndex == 0) || (!this.optionsDB.Options.VSync && guiComp.UIIndex == 1))
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveHighlight);
		}
		else
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveHighlight);
		}
	}

	private void UpdateSubtitlesText(MainMenuOptionsTextGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.Subtitles && guiComp.UIIndex == 0) || (!this.optionsDB.Options.Subtitles && guiComp.UIIndex == 1))
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffActiveTexts[guiComp.UIIndex]);
		}
		else
		{
			guiComp.Change(Singleton<MainMenuOptionsGUISingleton>.Instance.OnOffInactiveTexts[guiComp.UIIndex]);
		}
	}

	private void UpdateSubtitlesButton(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		if ((this.optionsDB.Options.Subtitles && guiComp.UIIndex == 0) || (!this.optionsDB.Options.Subtitles && guiComp.UIIndex == 1))
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxActiveHighlight);
		}
		else
		{
			guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.CheckboxInactiveHighlight);
		}
	}

	/// <summary>
	/// Shows the raw integer volume, not a percentage.
	/// </summary>
	private void UpdateMasterText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.Change(this.optionsDB.Options.MasterVolume.ToString());
	}

	private void UpdateMasterButtonIcon(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowHighlight);
	}

	/// <summary>
	/// The float casts avoid integer division, which would give 0 for every volume below the
	/// maximum. For example, if MaxVolume were 10, a volume of 7 draws a bar ratio of 0.7.
	/// </summary>
	private void UpdateMasterBar(MainMenuOptionsBarGUIComponent guiComp)
	{
		float barRatio = (float)this.optionsDB.Options.MasterVolume / (float)OptionsDB.MaxVolume;
		guiComp.SetBarRatio(barRatio);
	}

	private void UpdateFXText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.Change(this.optionsDB.Options.FXVolume.ToString());
	}

	private void UpdateFXButtonIcon(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowHighlight);
	}

	private void UpdateFXBar(MainMenuOptionsBarGUIComponent guiComp)
	{
		float barRatio = (float)this.optionsDB.Options.FXVolume / (float)OptionsDB.MaxVolume;
		guiComp.SetBarRatio(barRatio);
	}

	private void UpdateMusicText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.Change(this.optionsDB.Options.MusicVolume.ToString());
	}

	private void UpdateMusicButtonIcon(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ArrowHighlight);
	}

	private void UpdateMusicBar(MainMenuOptionsBarGUIComponent guiComp)
	{
		float barRatio = (float)this.optionsDB.Options.MusicVolume / (float)OptionsDB.MaxVolume;
		guiComp.SetBarRatio(barRatio);
	}

	/// <summary>
	/// First throws if no HotkeyEntry has a Hotkey ordinal equal to this UIIndex, so every hotkey
	/// text needs a matching entry. The text shown as selected uses the active color.
	/// </summary>
	private void UpdateHotkeyText(MainMenuOptionsTextGUIComponent guiComp)
	{
		HotkeyEntry hotkeyEntry = (from h in this.optionsDB.Options.Hotkeys
		where (int)h.Hotkey == guiComp.UIIndex
		select h).First<HotkeyEntry>();
		guiComp.Change(hotkeyEntry.ToString(), (guiComp.UIIndex != this.selectedHotkey) ? Singleton<MainMenuOptionsGUISingleton>.Instance.HotkeyInactiveTextColor : Singleton<MainMenuOptionsGUISingleton>.Instance.HotkeyActiveTextColor);
	}

	/// <summary>
	/// Confirm and Close share the same text colors and sprites. Only Reset has its own.
	/// </summary>
	private void UpdateConfirmText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.ChangeColor((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmTextIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmTextHighlight);
	}

	private void UpdateConfirmSprite(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmHighlight);
	}

	private void UpdateCloseText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.ChangeColor((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmTextIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmTextHighlight);
	}

	private void UpdateCloseSprite(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ConfirmHighlight);
	}

	private void UpdateResetText(MainMenuOptionsTextGUIComponent guiComp)
	{
		guiComp.ChangeColor((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ResetTextIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ResetTextHighlight);
	}

	private void UpdateResetSprite(MainMenuOptionsSpriteGUIComponent guiComp)
	{
		guiComp.Change((!(this.highlightObject == guiComp.gameObject)) ? Singleton<MainMenuOptionsGUISingleton>.Instance.ResetIdle : Singleton<MainMenuOptionsGUISingleton>.Instance.ResetHighlight);
	}

	/// <summary>
	/// Left empty on purpose: all drawing goes through UpdateGUIComponent, one component at a time.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// Each cast requires the component with that ID to be of that exact type, or an
		// InvalidCastException follows. IDs with no case, such as the button IDs 1, 4, 28, 31, 33
		// and 36, are not redrawn here.
		switch (comp.component.GetGuiID())
		{
		case 0:
			this.UpdateAutosaveText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 2:
			this.UpdateAutosaveButton((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 3:
			this.UpdateResolutionText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 5:
			this.UpdateResolutionButtonIcon((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 6:
			this.UpdateResolutionBar((MainMenuOptionsBarGUIComponent)comp.component);
			break;
		case 7:
			this.UpdateFullscreenText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 9:
			this.UpdateFullscreenButton((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 10:
			this.UpdateVSyncText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 12:
			this.UpdateVSyncButton((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 13:
			this.UpdateSubtitlesText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 15:
			this.UpdateSubtitlesButton((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 16:
			this.UpdateMasterText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 18:
			this.UpdateMasterButtonIcon((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 19:
			this.UpdateMasterBar((MainMenuOptionsBarGUIComponent)comp.component);
			break;
		case 20:
			this.UpdateFXText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 22:
			this.UpdateFXButtonIcon((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 23:
			this.UpdateFXBar((MainMenuOptionsBarGUIComponent)comp.component);
			break;
		case 24:
			this.UpdateMusicText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 26:
			this.UpdateMusicButtonIcon((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 27:
			this.UpdateMusicBar((MainMenuOptionsBarGUIComponent)comp.component);
			break;
		case 29:
			this.UpdateHotkeyText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 30:
			this.UpdateConfirmSprite((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 32:
			this.UpdateConfirmText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 35:
			this.UpdateCloseSprite((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 34:
			this.UpdateCloseText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		case 38:
			this.UpdateResetSprite((MainMenuOptionsSpriteGUIComponent)comp.component);
			break;
		case 37:
			this.UpdateResetText((MainMenuOptionsTextGUIComponent)comp.component);
			break;
		}
	}

	/// <summary>
	/// Clears the highlight only if one was set, so hovering over nothing does not mark every
	/// component dirty frame after frame.
	/// </summary>
	protected override void OnHoverNothing()
	{
		if (this.highlightObject != null)
		{
			this.highlightObject = null;
			this.SetAllComponentsDirty();
		}
	}

	/// <summary>
	/// Ignored while a rebind is pending, which freezes the highlight. Returns true only when the
	/// highlighted object actually changes.
	/// </summary>
	public bool OnHover(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if (this.highlightObject != guiComp.gameObject)
		{
			this.highlightObject = guiComp.gameObject;
			this.SetAllComponentsDirty();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Dispatches on the button's GUIType. The bool return tells the caller whether the click was
	/// handled; types that are not buttons return false.
	/// </summary>
	public bool OnClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.AutosaveButton:
			return this.OnAutosaveClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionButton:
			return this.OnResolutionClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FullscreenButton:
			return this.OnFullscreenClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.VSyncButton:
			return this.OnVSyncClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.SubtitlesButton:
			return this.OnSubtitlesClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MasterButton:
			return this.OnMasterClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FXButton:
			return this.OnFXClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MusicButton:
			return this.OnMusicClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.HotkeyButton:
			return this.OnHotkeyClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ConfirmButton:
			return this.OnConfirmClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.CloseButton:
			return this.OnCloseClick(guiComp);
		case MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResetButton:
			return this.OnResetClick(guiComp);
		default:
			return false;
		}
	}

	/// <summary>
	/// The button's UIIndex is used directly as the AutosaveType value. Components 2 and 0 are
	/// redrawn so both the checkbox icons and the texts update.
	/// </summary>
	private bool OnAutosaveClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		this.optionsDB.Options.Autosave = (OptionsDB.AutosaveType)guiComp.UIIndex;
		this.SetComponentsDirty(2);
		this.SetComponentsDirty(0);
		return true;
	}

	/// <summary>
	/// UIIndex 0 steps backward and any other index steps forward. The new size is only stored in
	/// Options here; nothing is applied until Confirm calls ApplyOptions.
	/// </summary>
	private bool OnResolutionClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if (guiComp.UIIndex == 0)
		{
			this.selectedResolution--;
		}
		else
		{
			this.selectedResolution++;
		}
		// Adding Length before the modulo makes stepping back from 0 wrap to the end. With 5
		// resolutions, -1 becomes (-1 + 5) % 5 = 4.
		this.selectedResolution = (this.selectedResolution + this.availableResolutions.Length) % this.availableResolutions.Length;
		this.optionsDB.Options.ResolutionWidth = this.availableResolutions[this.selectedResolution].width;
		this.optionsDB.Options.ResolutionHeight = this.availableResolutions[this.selectedResolution].height;
		this.SetComponentsDirty(3);
		return true;
	}

	/// <summary>
	/// Flips the value only when the clicked choice differs from the current one, so clicking the
	/// already-active option changes nothing. Icons 9 and texts 7 are redrawn either way.
	/// </summary>
	private bool OnFullscreenClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if ((guiComp.UIIndex == 0 && !this.optionsDB.Options.Fullscreen) || (guiComp.UIIndex == 1 && this.optionsDB.Options.Fullscreen))
		{
			this.optionsDB.Options.Fullscreen = !this.optionsDB.Options.Fullscreen;
		}
		this.SetComponentsDirty(9);
		this.SetComponentsDirty(7);
		return true;
	}

	private bool OnVSyncClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if ((guiComp.UIIndex == 0 && !this.optionsDB.Options.VSync) || (guiComp.UIIndex == 1 && this.optionsDB.Options.VSync))
		{
			this.optionsDB.Options.VSync = !this.optionsDB.Options.VSync;
		}
		this.SetComponentsDirty(12);
		this.SetComponentsDirty(10);
		return true;
	}

	private bool OnSubtitlesClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if ((guiComp.UIIndex == 0 && !this.optionsDB.Options.Subtitles) || (guiComp.UIIndex == 1 && this.optionsDB.Options.Subtitles))
		{
			this.optionsDB.Options.Subtitles = !this.optionsDB.Options.Subtitles;
		}
		this.SetComponentsDirty(15);
		this.SetComponentsDirty(13);
		return true;
	}

	/// <summary>
	/// Steps the volume down for UIIndex 0 and up otherwise, then clamps it to [0, MaxVolume];
	/// pressing down at 0 gives -1, which clamps back to 0. ApplyMusicOptions runs immediately,
	/// whereas the toggles and resolution are only stored until Confirm.
	/// </summary>
	private bool OnMasterClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if (guiComp.UIIndex == 0)
		{
			this.optionsDB.Options.MasterVolume--;
		}
		else
		{
			this.optionsDB.Options.MasterVolume++;
		}
		this.optionsDB.Options.MasterVolume = Mathf.Clamp(this.optionsDB.Options.MasterVolume, 0, OptionsDB.MaxVolume);
		this.SetComponentsDirty(19);
		this.SetComponentsDirty(16);
		this.optionsDB.ApplyMusicOptions();
		return true;
	}

	private bool OnFXClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if (guiComp.UIIndex == 0)
		{
			this.optionsDB.Options.FXVolume--;
		}
		else
		{
			this.optionsDB.Options.FXVolume++;
		}
		this.optionsDB.Options.FXVolume = Mathf.Clamp(this.optionsDB.Options.FXVolume, 0, OptionsDB.MaxVolume);
		this.SetComponentsDirty(23);
		this.SetComponentsDirty(20);
		this.optionsDB.ApplyMusicOptions();
		return true;
	}

	private bool OnMusicClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		if (guiComp.UIIndex == 0)
		{
			this.optionsDB.Options.MusicVolume--;
		}
		else
		{
			this.optionsDB.Options.MusicVolume++;
		}
		this.optionsDB.Options.MusicVolume = Mathf.Clamp(this.optionsDB.Options.MusicVolume, 0, OptionsDB.MaxVolume);
		this.SetComponentsDirty(27);
		this.SetComponentsDirty(24);
		this.optionsDB.ApplyMusicOptions();
		return true;
	}

	/// <summary>
	/// Has no pending-rebind guard, so clicking another hotkey button while one is selected
	/// switches the selection. Redrawing ID 29 recolors the selected text.
	/// </summary>
	private bool OnHotkeyClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		this.selectedHotkey = guiComp.UIIndex;
		this.firstFrameHotkeySet = true;
		this.SetComponentsDirty(29);
		return true;
	}

	/// <summary>
	/// Also has no pending-rebind guard and does not clear selectedHotkey, so a rebind that is in
	/// progress stays pending after a reset.
	/// </summary>
	private bool OnResetClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		this.optionsDB.ResetToDefaultHotkeys();
		this.SetComponentsDirty(29);
		return true;
	}

	/// <summary>
	/// Order matters: options are applied, then saved, then the screen is hidden, which calls
	/// MainMenuGUI.OnBack.
	/// </summary>
	private bool OnConfirmClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		this.optionsDB.ApplyOptions(false);
		this.optionsDB.Save();
		this.HideGUI();
		return true;
	}

	/// <summary>
	/// Load runs before ApplyOptions so the applied values are the reloaded ones. This also undoes
	/// the volumes that were already applied live by the volume handlers.
	/// </summary>
	private bool OnCloseClick(MainMenuOptionsButtonGUIComponent guiComp)
	{
		if (this.selectedHotkey != -1)
		{
			return false;
		}
		this.optionsDB.Load();
		this.optionsDB.ApplyOptions(false);
		this.HideGUI();
		return true;
	}

	/// <summary>
	/// Looks up OptionsDB again each time the screen opens. If the current width and height match
	/// an available resolution, the first match's index is used. Otherwise the last resolution is
	/// chosen and written into Options. An empty Screen.resolutions array gives index -1, which
	/// throws at the fallback.
	/// </summary>
	protected override void Init()
	{
		this.firstFrameHotkeySet = false;
		this.highlightObject = null;
		this.optionsDB = UnityEngine.Object.FindObjectOfType<OptionsDB>();
		this.selectedHotkey = -1;
		this.availableResolutions = Screen.resolutions;
		List<Resolution> list = (from r in this.availableResolutions
		where r.width == this.optionsDB.Options.ResolutionWidth && r.height == this.optionsDB.Options.ResolutionHeight
		select r).ToList<Resolution>();
		if (list.Count > 0)
		{
			this.selectedResolution = Array.IndexOf<Resolution>(this.availableResolutions, list[0]);
		}
		else
		{
			this.selectedResolution = this.availableResolutions.Length - 1;
			this.optionsDB.Options.ResolutionWidth = this.availableResolutions[this.selectedResolution].width;
			this.optionsDB.Options.ResolutionHeight = this.availableResolutions[this.selectedResolution].height;
		}
		this.SetAllComponentsDirty();
	}

	/// <summary>
	/// Mouse buttons 0, 1 and 2 are checked in that order, and only the first one pressed counts.
	/// If no mouse button is down, the keyboard path runs instead. Both paths swap bindings:
	/// whichever entry already owns the new input receives the selected entry's old key, so a key
	/// never ends up on two entries. For example, if A is on X and B is on mouse 1, rebinding A to
	/// mouse 1 leaves B on X.
	/// </summary>
	private void HandleHotkeySet()
	{
		int num = -1;
		if (Input.GetMouseButtonDown(0))
		{
			num = 0;
		}
		else if (Input.GetMouseButtonDown(1))
		{
			num = 1;
		}
		else if (Input.GetMouseButtonDown(2))
		{
			num = 2;
		}
		if (num != -1)
		{
			if (!this.OnlyMouseEvents.Slinq<OptionsDB.HotkeyEvent>().Contains((OptionsDB.HotkeyEvent)this.selectedHotkey))
			{
				// A mouse press for an event that is not mouse-bindable returns early, so keyboard
				// keys are not checked on that frame either.
				return;
			}
			HotkeyEntry hotkeyEntry = (from h in this.optionsDB.Options.Hotkeys
			where (int)h.Hotkey == this.selectedHotkey
			select h).First<HotkeyEntry>();
			KeyCode curHotkeyKey = HotkeyEntry.GetKeyCodeFromMouseButton(num);
			HotkeyEntry hotkeyEntry2 = (from h in this.optionsDB.Options.Hotkeys
			where h.Key == curHotkeyKey
			select h).FirstOrDefault<HotkeyEntry>();
			if (hotkeyEntry2 != null)
			{
				// If the owner is the selected entry itself, this only reassigns its own key
				// before SetMouseButton runs.
				hotkeyEntry2.Key = hotkeyEntry.Key;
			}
			hotkeyEntry.SetMouseButton(num);
			this.selectedHotkey = -1;
			this.SetAllComponentsDirty();
		}
		else
		{
			if (!this.OnlyKeyboardEvents.Slinq<OptionsDB.HotkeyEvent>().Contains((OptionsDB.HotkeyEvent)this.selectedHotkey))
			{
				return;
			}
			HotkeyEntry hotkeyEntry = (from h in this.optionsDB.Options.Hotkeys
			where (int)h.Hotkey == this.selectedHotkey
			select h).First<HotkeyEntry>();
			// BindableKeys is scanned in order, and the first key pressed this frame wins. The
			// break stops the loop once a binding is made. If no bindable key is down, the rebind
			// stays pending until a later frame.
			for (int i = 0; i < this.optionsDB.BindableKeys.Length; i++)
			{
				if (Input.GetKeyDown(this.optionsDB.BindableKeys[i]))
				{
					HotkeyEntry hotkeyEntry3 = (from h in this.optionsDB.Options.Hotkeys
					where h.Key == this.optionsDB.BindableKeys[i]
					select h).FirstOrDefault<HotkeyEntry>();
					if (hotkeyEntry3 != null)
					{
						hotkeyEntry3.Key = hotkeyEntry.Key;
					}
					hotkeyEntry.Key = this.optionsDB.BindableKeys[i];
					this.selectedHotkey = -1;
					this.SetAllComponentsDirty();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Polls only while the screen is shown, a rebind is pending, and this is not the frame the
	/// hotkey was picked. The flag is cleared every frame, so the skip lasts exactly one frame.
	/// </summary>
	private void LateUpdate()
	{
		if (this.IsShown() && this.selectedHotkey != -1 && !this.firstFrameHotkeySet)
		{
			this.HandleHotkeySet();
		}
		this.firstFrameHotkeySet = false;
	}
}
