/*
 * Lists save files in a scrollable set of slot rows, used both to load a game and to save one.
 * InitSaveFiles scans the working directory for ".save" files, reuses cached entries whose write
 * time is unchanged, reads captain, time and place from the rest, and sorts them newest first.
 * Each row component adds scrollOffset to its UIIndex to find its save, and the Update methods
 * pick sprites and colours from LoadSaveGUISingleton according to HighlightObject and
 * selectedSlotGuiIndex. Hover and click calls are routed by GUIType; delete and overwrite wait for
 * a popup answer in OnPopupButton1 or OnPopupButton2, and closing is deferred to LateUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class LoadSaveGUIManager : GUIManager
{
	/// <summary>
	/// The values double as component IDs: UpdateGUIComponent and the SetComponentsDirty calls use
	/// the ordinals, e.g. SaveButton is 10 and CloseButton is 8.
	/// </summary>
	public enum LoadSaveGUIType
	{
		SlotButton,
		ScrollButton,
		DeleteButton,
		LoadButton,
		Level,
		Name,
		SaveDate,
		PlaceTime,
		CloseButton,
		SpecialSave,
		SaveButton,
		NewSaveButton
	}

	public GameObject[] GUIObjects;

	public MainMenuGUIManager MainMenuGUI;

	public GameOverGUIManager GameOverGUI;

	/// <summary>
	/// Number of slot rows visible at once; with 8 saves and 5 rows, scrollOffset can range from 0
	/// to 3.
	/// </summary>
	public int MaxSlotsOnScreen;

	public GenericPopupGUIManager PopupManager;

	public TextEffectHandler GameSavedHandler;

	private SwitchPhaseManager SaveManager;

	/// <summary>
	/// Cached entries, kept newest first after each rescan and reused across rescans.
	/// </summary>
	private List<SaveFile> saveFiles;

	/// <summary>
	/// Index in saveFiles of the save shown in on-screen row 0.
	/// </summary>
	private int scrollOffset;

	/// <summary>
	/// Object currently under the pointer; drives the highlight sprites and text colours.
	/// </summary>
	private GameObject HighlightObject;

	/// <summary>
	/// On-screen row of the selection, not a saveFiles index; -1 means nothing is selected.
	/// </summary>
	private int selectedSlotGuiIndex;

	/// <summary>
	/// Set by the close and save actions and consumed in LateUpdate.
	/// </summary>
	private bool hide;

	/// <summary>
	/// File name awaiting the popup's answer; while it is non-empty, OnHover and OnClick ignore all
	/// input.
	/// </summary>
	private string toChange;

	/// <summary>
	/// Tells OnPopupButton1 which action toChange is meant for.
	/// </summary>
	private GenericPopupManager.PopupType popupType;

	/// <summary>
	/// True lists every save and shows the Load button; false leaves auto, quick and ironman saves
	/// out and shows Save and New Save instead.
	/// </summary>
	private bool isLoad;

	/// <summary>
	/// Starts in load mode and prescans the saves so the cache is filled before the first Show.
	/// </summary>
	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded();
		SaveManager = UnityEngine.Object.FindObjectOfType<SwitchPhaseManager>();
		isLoad = true;
		InitSaveFiles();
	}

	/// <summary>
	/// isLoad has to be set before Init, because InitSaveFiles filters the list by mode.
	/// </summary>
	public void Show(bool load)
	{
		isLoad = load;
		GameObject[] gUIObjects = GUIObjects;
		foreach (GameObject gameObject in gUIObjects)
		{
			gameObject.SetActive(true);
		}
		Init();
		ShowGUI();
	}

	public override void HideGUI()
	{
		GameObject[] gUIObjects = GUIObjects;
		foreach (GameObject gameObject in gUIObjects)
		{
			gameObject.SetActive(false);
		}
		base.HideGUI();
	}

	private bool CanScrollUp()
	{
		return scrollOffset > 0;
	}

	private bool CanScrollDown()
	{
		return scrollOffset < saveFiles.Count - MaxSlotsOnScreen;
	}

	/// <summary>
	/// scrollIndex 0 means up; any other value means down.
	/// </summary>
	private bool CanScroll(int scrollIndex)
	{
		return (scrollIndex != 0) ? CanScrollDown() : CanScrollUp();
	}

	/// <summary>
	/// The selected row moves one step against the scroll so it stays on the same save, and the
	/// clamp keeps it on screen at the edges. Example with 5 rows: the selection is on row 4 and
	/// the list scrolls up, so the row becomes 5, is clamped to 4, and now points at a different
	/// save.
	/// </summary>
	private void DoScroll(int scrollIndex)
	{
		if (!CanScroll(scrollIndex))
		{
			return;
		}
		bool flag = false;
		if (scrollIndex == 0)
		{
			scrollOffset--;
			if (selectedSlotGuiIndex != -1)
			{
				selectedSlotGuiIndex++;
				flag = true;
			}
		}
		else
		{
			scrollOffset++;
			if (selectedSlotGuiIndex != -1)
			{
				selectedSlotGuiIndex--;
				flag = true;
			}
		}
		if (flag)
		{
			selectedSlotGuiIndex = Mathf.Clamp(selectedSlotGuiIndex, 0, MaxSlotsOnScreen - 1);
		}
	}

	/// <summary>
	/// Adds scrollOffset to the selected row; returns null when nothing is selected or that row has
	/// no save.
	/// </summary>
	private SaveFile GetSelectedSave()
	{
		if (selectedSlotGuiIndex == -1)
		{
			return null;
		}
		if (selectedSlotGuiIndex + scrollOffset >= saveFiles.Count)
		{
			return null;
		}
		return saveFiles[selectedSlotGuiIndex + scrollOffset];
	}

	private SaveFile GetSave(int index)
	{
		if (index + scrollOffset >= saveFiles.Count)
		{
			return null;
		}
		return saveFiles[index + scrollOffset];
	}

	/// <summary>
	/// Rows past the end of the list are hidden; a row is highlighted when it is hovered or
	/// selected.
	/// </summary>
	private void UpdateSlotButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (guiComp.UIIndex + scrollOffset >= saveFiles.Count)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		guiComp.ChangeBack((HighlightObject == guiComp.gameObject || selectedSlotGuiIndex == guiComp.UIIndex) ? Singleton<LoadSaveGUISingleton>.Instance.SlotHighlight : Singleton<LoadSaveGUISingleton>.Instance.SlotIdle);
	}

	/// <summary>
	/// Shows the disabled sprite when that direction cannot scroll, e.g. the up button at
	/// scrollOffset 0.
	/// </summary>
	private void UpdateScrollButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (CanScroll(guiComp.UIIndex))
		{
			guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.ScrollHighlight : Singleton<LoadSaveGUISingleton>.Instance.ScrollIdle);
		}
		else
		{
			guiComp.ChangeBack(Singleton<LoadSaveGUISingleton>.Instance.ScrollDisabled);
		}
	}

	private void UpdateDeleteButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (guiComp.UIIndex >= saveFiles.Count)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.DeleteHighlight : Singleton<LoadSaveGUISingleton>.Instance.DeleteIdle);
	}

	/// <summary>
	/// Shown only in load mode, and greyed out until a row holding a save is selected.
	/// </summary>
	private void UpdateLoadButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (!isLoad)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		SaveFile selectedSave = GetSelectedSave();
		if (selectedSave == null)
		{
			guiComp.ChangeBack(Singleton<LoadSaveGUISingleton>.Instance.LoadSaveDisabled);
			guiComp.SetColor(Singleton<LoadSaveGUISingleton>.Instance.TextColorDisabled);
		}
		else
		{
			guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.LoadSaveHighlight : Singleton<LoadSaveGUISingleton>.Instance.LoadSaveIdle);
			guiComp.SetColor((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
		}
	}

	/// <summary>
	/// Save-mode counterpart of the Load button, with the same disabled rule.
	/// </summary>
	private void UpdateSaveButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (isLoad)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		SaveFile selectedSave = GetSelectedSave();
		if (selectedSave == null)
		{
			guiComp.ChangeBack(Singleton<LoadSaveGUISingleton>.Instance.LoadSaveDisabled);
			guiComp.SetColor(Singleton<LoadSaveGUISingleton>.Instance.TextColorDisabled);
		}
		else
		{
			guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.LoadSaveHighlight : Singleton<LoadSaveGUISingleton>.Instance.LoadSaveIdle);
			guiComp.SetColor((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
		}
	}

	/// <summary>
	/// Always enabled in save mode, because it needs no selection.
	/// </summary>
	private void UpdateNewSaveButton(LoadSaveButtonGUIComponent guiComp)
	{
		if (isLoad)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}
		guiComp.gameObject.SetActive(true);
		guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.LoadSaveHighlight : Singleton<LoadSaveGUISingleton>.Instance.LoadSaveIdle);
		guiComp.SetColor((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
	}

	private void UpdateCloseButton(LoadSaveButtonGUIComponent guiComp)
	{
		guiComp.ChangeBack((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.LoadSaveHighlight : Singleton<LoadSaveGUISingleton>.Instance.LoadSaveIdle);
		guiComp.SetColor((HighlightObject == guiComp.gameObject) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
	}

	private void UpdateLevel(LoadSaveTextGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save == null)
		{
			guiComp.Change(string.Empty);
		}
		else
		{
			guiComp.Change(save.Level.ToString());
		}
	}

	private void UpdateName(LoadSaveTextGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(string.Format(Singleton<LoadSaveGUISingleton>.Instance.NamePattern, save.Name));
		// Compares HighlightObject with the text's parent object, so the text lights up together
		// with its slot button, and also when its row is selected.
		guiComp.ChangeColor((HighlightObject == guiComp.transform.parent.gameObject || selectedSlotGuiIndex == guiComp.UIIndex) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
	}

	private void UpdateSaveDate(LoadSaveTextGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(string.Format(Singleton<LoadSaveGUISingleton>.Instance.DatePattern, save.SaveDate.ToString("MM/dd/yyyy, HH:mm")));
		guiComp.ChangeColor((HighlightObject == guiComp.transform.parent.gameObject || selectedSlotGuiIndex == guiComp.UIIndex) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
	}

	private void UpdatePlaceTime(LoadSaveTextGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save == null)
		{
			guiComp.Change(string.Empty);
			return;
		}
		guiComp.Change(string.Format(Singleton<LoadSaveGUISingleton>.Instance.PlaceTimePattern, save.Place, save.GameTime));
		guiComp.ChangeColor((HighlightObject == guiComp.transform.parent.gameObject || selectedSlotGuiIndex == guiComp.UIIndex) ? Singleton<LoadSaveGUISingleton>.Instance.TextColorHighlight : Singleton<LoadSaveGUISingleton>.Instance.TextColorIdle);
	}

	/// <summary>
	/// Directory.GetFiles(".") returns names starting with "." and the separator, so each prefix
	/// test includes them. A save matching none of the three prefixes gets an empty label.
	/// </summary>
	private void UpdateSpecialSave(LoadSaveTextGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save == null)
		{
			guiComp.Change(string.Empty);
		}
		else if (save.FileName.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.AutoSavePrefix))
		{
			guiComp.Change(Singleton<LoadSaveGUISingleton>.Instance.AutoSaveSpecialText);
		}
		else if (save.FileName.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.QuickSavePrefix))
		{
			guiComp.Change(Singleton<LoadSaveGUISingleton>.Instance.QuickSaveSpecialText);
		}
		else if (save.FileName.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.IronmanSavePrefix))
		{
			guiComp.Change(Singleton<LoadSaveGUISingleton>.Instance.IronmanSaveSpecialText);
		}
		else
		{
			guiComp.Change(string.Empty);
		}
	}

	/// <summary>
	/// Dispatches on comp.ID, the LoadSaveGUIType ordinal. Level, Name, SaveDate, PlaceTime and
	/// SpecialSave are text components; the other IDs are buttons.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.ID)
		{
		case 0:
			UpdateSlotButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 1:
			UpdateScrollButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 2:
			UpdateDeleteButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 3:
			UpdateLoadButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 10:
			UpdateSaveButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 11:
			UpdateNewSaveButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		case 4:
			UpdateLevel(comp.component as LoadSaveTextGUIComponent);
			break;
		case 5:
			UpdateName(comp.component as LoadSaveTextGUIComponent);
			break;
		case 6:
			UpdateSaveDate(comp.component as LoadSaveTextGUIComponent);
			break;
		case 7:
			UpdatePlaceTime(comp.component as LoadSaveTextGUIComponent);
			break;
		case 9:
			UpdateSpecialSave(comp.component as LoadSaveTextGUIComponent);
			break;
		case 8:
			UpdateCloseButton(comp.component as LoadSaveButtonGUIComponent);
			break;
		}
	}

	/// <summary>
	/// Left empty; this class draws its components only through UpdateGUIComponent.
	/// </summary>
	protected override void UpdateAllGUIComponents()
	{
	}

	/// <summary>
	/// Repaints only when something was highlighted before.
	/// </summary>
	protected override void OnHoverNothing()
	{
		if (HighlightObject != null)
		{
			HighlightObject = null;
			SetAllComponentsDirty();
		}
	}

	/// <summary>
	/// Returns false without acting while a popup is pending; otherwise returns the handler's
	/// answer on whether the hovered control can be used now.
	/// </summary>
	public bool OnHover(LoadSaveButtonGUIComponent guiComp)
	{
		if (toChange != string.Empty)
		{
			return false;
		}
		switch (guiComp.GUIType)
		{
		case LoadSaveGUIType.SlotButton:
			return OnSlotHover(guiComp);
		case LoadSaveGUIType.ScrollButton:
			return OnScrollHover(guiComp);
		case LoadSaveGUIType.DeleteButton:
			return OnDeleteHover(guiComp);
		case LoadSaveGUIType.LoadButton:
			return OnLoadHover(guiComp);
		case LoadSaveGUIType.SaveButton:
			return OnSaveHover(guiComp);
		case LoadSaveGUIType.NewSaveButton:
			return OnNewSaveHover(guiComp);
		case LoadSaveGUIType.CloseButton:
			return OnCloseHover(guiComp);
		default:
			return false;
		}
	}

	/// <summary>
	/// Marks everything dirty, because the row's text components also follow HighlightObject.
	/// </summary>
	private bool OnSlotHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetAllComponentsDirty();
		return true;
	}

	/// <summary>
	/// Repaints only the scroll buttons; the return value shows whether that direction can scroll.
	/// </summary>
	private bool OnScrollHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(1);
		return CanScroll(guiComp.UIIndex);
	}

	/// <summary>
	/// Delete counts as usable when the row holds a save and no load is running.
	/// </summary>
	private bool OnDeleteHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(2);
		SaveFile save = GetSave(guiComp.UIIndex);
		return save != null && !SaveManager.IsLoading();
	}

	private bool OnLoadHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(3);
		SaveFile selectedSave = GetSelectedSave();
		return selectedSave != null && !SaveManager.IsLoading();
	}

	private bool OnSaveHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(10);
		SaveFile selectedSave = GetSelectedSave();
		return selectedSave != null && !SaveManager.IsLoading();
	}

	private bool OnNewSaveHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(11);
		return true;
	}

	private bool OnCloseHover(LoadSaveButtonGUIComponent guiComp)
	{
		HighlightObject = guiComp.gameObject;
		SetComponentsDirty(8);
		return true;
	}

	/// <summary>
	/// Uses the same popup guard as OnHover and returns whether the click took effect.
	/// </summary>
	public bool OnClick(LoadSaveButtonGUIComponent guiComp)
	{
		if (toChange != string.Empty)
		{
			return false;
		}
		switch (guiComp.GUIType)
		{
		case LoadSaveGUIType.SlotButton:
			return OnSlotClick(guiComp);
		case LoadSaveGUIType.ScrollButton:
			return OnScrollClick(guiComp);
		case LoadSaveGUIType.DeleteButton:
			return OnDeleteClick(guiComp);
		case LoadSaveGUIType.LoadButton:
			return OnLoadClick(guiComp);
		case LoadSaveGUIType.SaveButton:
			return OnSaveClick(guiComp);
		case LoadSaveGUIType.NewSaveButton:
			return OnNewSaveClick(guiComp);
		case LoadSaveGUIType.CloseButton:
			return OnCloseClick(guiComp);
		default:
			return false;
		}
	}

	private bool OnSlotClick(LoadSaveButtonGUIComponent guiComp)
	{
		selectedSlotGuiIndex = guiComp.UIIndex;
		SetAllComponentsDirty();
		return true;
	}

	/// <summary>
	/// After the move, returns whether scrolling further in that direction is still possible.
	/// </summary>
	private bool OnScrollClick(LoadSaveButtonGUIComponent guiComp)
	{
		DoScroll(guiComp.UIIndex);
		SetAllComponentsDirty();
		return CanScroll(guiComp.UIIndex);
	}

	/// <summary>
	/// Only records the file and opens a confirmation popup; the file is deleted in OnPopupButton1.
	/// </summary>
	private bool OnDeleteClick(LoadSaveButtonGUIComponent guiComp)
	{
		SaveFile save = GetSave(guiComp.UIIndex);
		if (save != null)
		{
			toChange = save.FileName;
			popupType = GenericPopupManager.PopupType.DeleteSaveGame;
			PopupManager.ShowPopup(GenericPopupManager.PopupType.DeleteSaveGame, this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loads the selected save at once, with no popup.
	/// </summary>
	private bool OnLoadClick(LoadSaveButtonGUIComponent guiComp)
	{
		SaveFile selectedSave = GetSelectedSave();
		if (selectedSave != null && !SaveManager.IsLoading())
		{
			SaveManager.LoadGameFromFile(selectedSave.FileName);
			SetAllComponentsDirty();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Overwriting an existing save first goes through the OverwriteSaveGame popup.
	/// </summary>
	private bool OnSaveClick(LoadSaveButtonGUIComponent guiComp)
	{
		SaveFile selectedSave = GetSelectedSave();
		if (selectedSave != null && !SaveManager.IsLoading())
		{
			toChange = selectedSave.FileName;
			popupType = GenericPopupManager.PopupType.OverwriteSaveGame;
			PopupManager.ShowPopup(GenericPopupManager.PopupType.OverwriteSaveGame, this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A null name from GetNewSaveName aborts the click. Otherwise the game is saved, the saved
	/// effect plays, and the GUI closes at the next LateUpdate.
	/// </summary>
	private bool OnNewSaveClick(LoadSaveButtonGUIComponent guiComp)
	{
		string newSaveName = SaveManager.GetNewSaveName();
		if (newSaveName == null)
		{
			return false;
		}
		SaveManager.SaveGameToFile(newSaveName);
		GameSavedHandler.DoAction();
		hide = true;
		SetAllComponentsDirty();
		return true;
	}

	private bool OnCloseClick(LoadSaveButtonGUIComponent guiComp)
	{
		hide = true;
		SetAllComponentsDirty();
		return true;
	}

	/// <summary>
	/// Rebuilds the cache against the directory: entries for files that vanished or are filtered
	/// out are dropped, and the remaining files are added or refreshed.
	/// </summary>
	private void InitSaveFiles()
	{
		if (saveFiles == null)
		{
			saveFiles = new List<SaveFile>();
		}
		string[] rightFiles = (from f in Directory.GetFiles(".")
			where f.EndsWith(".save") && (isLoad || (!f.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.AutoSavePrefix) && !f.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.QuickSavePrefix) && !f.StartsWith("." + Path.DirectorySeparatorChar + SwitchPhaseManager.IronmanSavePrefix)))
			select f).ToArray();
		saveFiles.RemoveAll((SaveFile f) => !rightFiles.Contains(f.FileName));
		// These three locals are reused as read targets for every file.
		CaptainDB captainDB = (CaptainDB)Utils.ProcessDeepCopy(base.gameDB.Captain);
		TimeStamp currentTime = new TimeStamp();
		CityDB.CityID currentCity = CityDB.CityID.NoCity;
		string[] array = rightFiles;
		foreach (string curFile in array)
		{
			SaveFile saveFile = saveFiles.FirstOrDefault((SaveFile f) => f.FileName == curFile);
			if (saveFile == null)
			{
				saveFile = new SaveFile();
				saveFiles.Add(saveFile);
			}
			else
			{
				// An unchanged write time means the cached entry is current, so the file is not
				// read again. A new entry whose read fails keeps a default SaveDate, so it is
				// retried on the next scan.
				DateTime lastWriteTime = File.GetLastWriteTime(curFile);
				if (lastWriteTime == saveFile.SaveDate)
				{
					continue;
				}
			}
			// A file missing any of the three root objects is listed by its name alone.
			saveFile.FileName = curFile;
			if (!Utils.GetRootObjectFromFile(ref captainDB, curFile, "Captain") || !Utils.GetRootObjectFromFile(ref currentTime, curFile, "CurrentTime") || !Utils.GetRootObjectFromFile(ref currentCity, curFile, "CurrentCity"))
			{
				continue;
			}
			saveFile.Level = Singleton<DBUtils>.Instance.GetCaptainLevel(captainDB);
			saveFile.Name = captainDB.Name;
			saveFile.SaveDate = File.GetLastWriteTime(curFile);
			// At sea, the area is read separately and falls back to NorthAtlanticOcean when
			// absent. First needs that area in the static sea-area table.
			if (currentCity == CityDB.CityID.NoCity)
			{
				SeaAreasDB.SeaAreaType curSeaArea = SeaAreasDB.SeaAreaType.NorthAtlanticOcean;
				Utils.GetRootObjectFromFile(ref curSeaArea, curFile, "CurrentSeaArea");
				saveFile.Place = base.gameStaticDB.SeaAreas.SeaAreas.First((SeaArea a) => a.Area == curSeaArea).CalendarName;
			}
			else
			{
				saveFile.Place = currentCity.ToString();
			}
			saveFile.GameTime = currentTime.ToString();
		}
		// Newest first; new entries that were never read keep the default date and sort last.
		saveFiles = saveFiles.OrderByDescending((SaveFile s) => s.SaveDate).ToList();
	}

	/// <summary>
	/// Clears hover, selection, scroll and any pending popup file, then rescans; Show and a
	/// confirmed delete both go through here.
	/// </summary>
	protected override void Init()
	{
		HighlightObject = null;
		selectedSlotGuiIndex = -1;
		scrollOffset = 0;
		toChange = string.Empty;
		InitSaveFiles();
		SetAllComponentsDirty();
	}

	/// <summary>
	/// DeleteSaveGame removes the file and rebuilds the list. LoadGameDeleteIronman loads toChange.
	/// Any other type, such as OverwriteSaveGame, saves over toChange and closes the GUI.
	/// </summary>
	private void OnPopupButton1()
	{
		if (popupType == GenericPopupManager.PopupType.DeleteSaveGame)
		{
			File.Delete(toChange);
			Init();
		}
		else if (popupType == GenericPopupManager.PopupType.LoadGameDeleteIronman)
		{
			SaveManager.LoadGameFromFile(toChange);
			SetAllComponentsDirty();
		}
		else
		{
			SaveManager.SaveGameToFile(toChange);
			GameSavedHandler.DoAction();
			hide = true;
			SetAllComponentsDirty();
		}
	}

	/// <summary>
	/// Clearing toChange lets hover and click input through again.
	/// </summary>
	private void OnPopupButton2()
	{
		toChange = string.Empty;
		SetAllComponentsDirty();
	}

	/// <summary>
	/// Closing happens here, outside the click handlers, and also sends OnBack to the main menu
	/// and, when one is set, to the game-over GUI.
	/// </summary>
	private void LateUpdate()
	{
		if (hide)
		{
			hide = false;
			HideGUI();
			MainMenuGUI.OnBack();
			if (GameOverGUI != null)
			{
				GameOverGUI.OnBack();
			}
		}
	}
}
