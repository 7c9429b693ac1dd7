/*
 * Drives the popup shown at the ship on the navigation map. Simulation events open it in Basic
 * mode or close it, and option buttons forward clicks and hovers here. Those clicks drop anchor,
 * hunt whales, sail away, or switch into a safe-dock creation mode with an editable name.
 * UpdateGUIComponent routes dirty components by their integer ID to the matching Update method.
 * The fields currentType, optionHighlight and editText are shared by those methods and reset by
 * Init whenever ShowGUI opens a mode. Closing is deferred: Hide sets a flag that LateUpdate
 * consumes to deactivate all popup objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MapPopupGUIManager: GUIManager
{
	
	/// <summary>
	/// Popup objects grouped by PopupType; ShowGUI activates only those whose Type matches the mode
	/// being opened and deactivates the rest.
	/// </summary>
	public List<PopupGUIObject> GUIObjects;
	public SimulationEventManager simEventManager;
	public SafeDockPrerequisiteHandler prerequisitesHandler;
	public SafeDockFactory factory;
	public NavigationCameraController CameraController;
	public ShipNavigation Ship;
	public NavigationSoundController Sound;
	public EditableTextManager EditableText;
	public TextMesh SafeDockNameTextMesh;
	public GameObject HighlightObject;
	/// <summary>
	/// Values are cast to int and returned by each component's GetGuiID, and UpdateGUIComponent and
	/// SetComponentsDirty refer to component groups by these same numbers, so renumbering must keep
	/// both sides in step.
	/// </summary>
	public enum MapPopupGUIType {
		OptionText = 0,
		OptionButton = 1,
		EditableText = 2,
		PrerequisiteIcon = 3,
		PrerequisiteNumberBack = 4,
		PrerequisiteNumber = 5,
		HuntWhalesIcon = 6
	};

	/// <summary>
	/// Selects which GUIObjects are active and how option indexes are read. Basic offers drop
	/// anchor, hunt whales, create safe dock and sail away at indexes 0 to 3. CreatingSafeDock
	/// offers the name, create and back at 0 to 2.
	/// </summary>
	public enum PopupType {
		Basic = 0,
		CreatingSafeDock = 1
	};
	
	/// <summary>
	/// Mode set by ShowGUI and read by the option text, enablement and click logic.
	/// </summary>
	private PopupType currentType;
	/// <summary>
	/// Set by Hide and cleared by LateUpdate, which then hides the popup objects.
	/// </summary>
	private bool close;
	/// <summary>
	/// Index of the hovered option button, or -1 when none; OnOptionButtonHover sets it only for
	/// enabled options.
	/// </summary>
	private int optionHighlight;
	/// <summary>
	/// Safe-dock name: seeded with a random name when creation starts, refreshed from the editor
	/// while editing, and passed to the factory on create.
	/// </summary>
	private string editText;
	
	/// <summary>
	/// Tooltip keys are string hash codes passed to GetTooltip; the CREATESAFEDOCK keys feed
	/// prerequisite icon tooltips and the MAPPOPUP keys feed option tooltips.
	/// </summary>
	int tp_CREATESAFEDOCK_00 = "CREATESAFEDOCK_00".GetHashCode();
	int tp_CREATESAFEDOCK_01 = "CREATESAFEDOCK_01".GetHashCode();
	int tp_CREATESAFEDOCK_02 = "CREATESAFEDOCK_02".GetHashCode();
	int tp_CREATESAFEDOCK_03 = "CREATESAFEDOCK_03".GetHashCode();
	int tp_CREATESAFEDOCK_04 = "CREATESAFEDOCK_04".GetHashCode();
	int tp_CREATESAFEDOCK_05 = "CREATESAFEDOCK_05".GetHashCode();
	int tp_MAPPOPUP_01 = "MAPPOPUP_01".GetHashCode();
	int tp_MAPPOPUP_02 = "MAPPOPUP_02".GetHashCode();
	int tp_MAPPOPUP_03 = "MAPPOPUP_03".GetHashCode();
	int tp_MAPPOPUP_04 = "MAPPOPUP_04".GetHashCode();
	int tp_MAPPOPUP_05 = "MAPPOPUP_05".GetHashCode();
	int tp_MAPPOPUP_06 = "MAPPOPUP_06".GetHashCode();
	int tp_MAPPOPUP_07 = "MAPPOPUP_07".GetHashCode();
	int tp_MAPPOPUP_08 = "MAPPOPUP_08".GetHashCode();

	/// <summary>
	/// Each registration has a matching UnregisterTo in OnDisable, so adding an event means adding
	/// it in both places; three different events all route to OnExploreArea.
	/// </summary>
	void OnEnable()
	{
		simEventManager.RegisterTo(OnShowCreateSafeDocks, EventManagerEvents.Event.EV_SHOW_CREATE_SAFE_DOCK);
		simEventManager.RegisterTo(OnHideCreateSafeDocks, EventManagerEvents.Event.EV_HIDE_CREATE_SAFE_DOCK);
		simEventManager.RegisterTo(OnExploreArea, EventManagerEvents.Event.EV_EXPLORE_AREA);
		simEventManager.RegisterTo(OnExploreArea, EventManagerEvents.Event.EV_PAUSE_MAP_POPUP_CLICK);
		simEventManager.RegisterTo(OnExploreArea, EventManagerEvents.Event.EV_PLAY_MAP_POPUP_CLICK);
	}

	void OnDisable()
	{
		simEventManager.UnregisterTo(OnShowCreateSafeDocks, EventManagerEvents.Event.EV_SHOW_CREATE_SAFE_DOCK);
		simEventManager.UnregisterTo(OnHideCreateSafeDocks, EventManagerEvents.Event.EV_HIDE_CREATE_SAFE_DOCK);
		simEventManager.UnregisterTo(OnExploreArea, EventManagerEvents.Event.EV_EXPLORE_AREA);
		simEventManager.UnregisterTo(OnExploreArea, EventManagerEvents.Event.EV_PAUSE_MAP_POPUP_CLICK);
		simEventManager.UnregisterTo(OnExploreArea, EventManagerEvents.Event.EV_PLAY_MAP_POPUP_CLICK);
	}
	
	/// <summary>
	/// Moves the popup onto the ship before testing, so calling this repositions the popup as a
	/// side effect; the test checks this object's BoxCollider2D against the first camera.
	/// </summary>
	public bool IsPopupInScreen()
	{
		transform.position = Ship.transform.position;
		return Utils.IsColliderInScreen(GetComponent<BoxCollider2D>(), Cameras[0]);
	}
	
	private void ShowGUI(PopupType popup)
	{
		// Placed on the ship first so IsPopupInScreen tests the position the popup will actually
		// open at.
		transform.position = Ship.transform.position;
		
		bool cameraIsInPosition = CameraController.IsScrolling();
	    bool popupIsInScreen = IsPopupInScreen();    

		// The camera is recentred only when it is not scrolling, has not just finished scrolling
		// and the popup would be off-screen; the popup is moved to the ship again after the camera
		// call.
		if(!cameraIsInPosition && !popupIsInScreen && !CameraController.IsScrollingJustFinished()){
			//We will center ship       
        	CameraController.CenterOnPosition(Ship.transform.localPosition, false);
			transform.position = Ship.transform.position;
        	popupIsInScreen = true;
        }

		// currentType must be set before the objects are activated and redrawn, because the option
		// texts and click handling read it.
		currentType = popup;

		HighlightObject.SetActive(false);
		
		// Init clears the highlight and editText and marks every component dirty, so a name typed
		// in the previous mode is discarded here.
		Init ();
		
		//Desactive GUIObjects that does not correspond with the type
		GUIObjects.Where(p => p.Type != popup).ToList().ForEach(p => p.GUIObject.SetActive(false));
		
		//Activate GUIObjects that correspond with the type
		GUIObjects.Where(p => p.Type == popup).ToList().ForEach(p => p.GUIObject.SetActive(true));
		
		SetTimeClick();
	}

	/// <summary>
	/// Deactivates all popup objects without resetting currentType or editText; those are reset the
	/// next time ShowGUI runs Init.
	/// </summary>
	public override void HideGUI()
	{		
		GUIObjects.ForEach(p => p.GUIObject.SetActive(false));
	}

	/// <summary>
	/// Stops any text edit at once but leaves deactivation to LateUpdate through the close flag.
	/// </summary>
	private void Hide()
	{
		EditableText.StopEdit();
		close = true;
	}

	/// <summary>
	/// True when at least one popup object is active in the hierarchy; an empty list gives false.
	/// </summary>
	public bool IsShown()
	{
		return GUIObjects.FirstOrDefault(p => p.GUIObject.activeInHierarchy) != null;
	}
	
	/*************LISTENERS********************/
	private void OnShowCreateSafeDocks()
	{
		ShowGUI(PopupType.Basic);
	}
		
	private void OnHideCreateSafeDocks()
	{
		Hide();
	}

	/// <summary>
	/// Bound to three events in OnEnable; each one asks the event manager to hide the popup rather
	/// than hiding it locally.
	/// </summary>
	private void OnExploreArea()
	{
		simEventManager.HidePopup();
	}
	
	/***************OPTION ACTIONS***************/
	
	private void OnKeyStroke()
	{
		// After the editor handles the key, all components are marked dirty, not just the editable
		// text.
		EditableText.OnKeyDown();

		SetAllComponentsDirty();
	}
	
	private void OnSpecialKeyStroke()
	{
		EditableText.OnSpecialKeyDown();

		SetAllComponentsDirty();
	}
	
	/// <summary>
	/// In Basic mode, option 0 needs CanPauseMapPopup, option 1 also needs an active, visible whale
	/// area, option 2 needs every prerequisite satisfied, and option 3 is always enabled. In
	/// CreatingSafeDock every index returns true. Example: with three prerequisites and the second
	/// unsatisfied, option 2 returns false at i = 1.
	/// </summary>
	private bool IsOptionEnabled(int option)
	{
		if(option == 0 && currentType == PopupType.Basic) return simEventManager.CanPauseMapPopup();
		if(option == 1) {
			if(currentType == PopupType.Basic)
				return Singleton<DBUtils>.Instance.IsShipOnActiveAndVisibleWhaleArea() && simEventManager.CanPauseMapPopup();
		}
		else if(option == 2 && currentType == PopupType.Basic) {
			for(int i = 0; i < prerequisitesHandler.Prerequisites.Count; i++)
			{
				if(!prerequisitesHandler.IsPrerequisiteSatisfied(i))return false;
			}
		}
		return true;
	}
	
	/*******************************************/
	
	/*****************UPDATE GUI*****************/

	void UpdateOptionText(MapPopupTextGUIComponent guiComp)
	{
		// active picks the tooltip variant, the colour below, and whether the highlight may show.
		bool active = IsOptionEnabled(guiComp.UIIndex);
		// Indexes 0 to 2 get mode-specific text; any other index only gets text in Basic mode and
		// keeps its previous text otherwise.
		if(guiComp.UIIndex == 0)
		{
			if(currentType == PopupType.Basic) {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.DropAnchorText);
				guiComp.SetTooltipText(GetTooltip(tp_MAPPOPUP_02));
			}
			else {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.SafeDockNameText);
				guiComp.SetTooltipText(string.Empty);
			}
		}
		else if(guiComp.UIIndex == 1)
		{
			if(currentType == PopupType.Basic) {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.HuntWhalesText);
				guiComp.SetTooltipText(active ? GetTooltip(tp_MAPPOPUP_03):GetTooltip(tp_MAPPOPUP_04));
			}
			else {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.CreateSafeDockText);
				guiComp.SetTooltipText(GetTooltip(tp_MAPPOPUP_07));
			}

		}
		else if(guiComp.UIIndex == 2)
		{
			if(currentType == PopupType.Basic) {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.CreateSafeDockText);
				guiComp.SetTooltipText(active ? GetTooltip(tp_MAPPOPUP_05):GetTooltip(tp_MAPPOPUP_06));
			}
			else {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.BackText);
				guiComp.SetTooltipText(GetTooltip(tp_MAPPOPUP_08));
			}
		}
		else
		{
			if(currentType == PopupType.Basic) {
				guiComp.Change(Singleton<MapPopupGUISingleton>.Instance.SailAwayText);
				guiComp.SetTooltipText(GetTooltip(tp_MAPPOPUP_01));
			}
		}
		guiComp.ChangeColor(active? Singleton<MapPopupGUISingleton>.Instance.ActiveColor : Singleton<MapPopupGUISingleton>.Instance.InactiveColor);

		// The highlight follows only an enabled hovered option; ShowGUI and OnHoverNothing hide
		// it.
		if(active && optionHighlight == guiComp.UIIndex)
		{
			HighlightObject.transform.position = guiComp.transform.position;
			HighlightObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// While editing, the display shows the editor's formatted string and editText caches the raw
	/// string. Once editing stops, the cached value is shown, so the last typed name survives
	/// StopEdit.
	/// </summary>
	void UpdateEditableText(MapPopupTextGUIComponent guiComp)
	{
		if(EditableText.IsEditing()) {
			guiComp.Change(EditableText.GetFormattedString());
			editText = EditableText.GetString();
		}
		else guiComp.Change(editText);
	}
	
	void UpdatePrerequisiteIcon(MapPopupSpriteGUIComponent guiComp)
	{
		// First throws if no PrerequisitesGUIElements entry has an ID equal to this icon's
		// UIIndex, so every prerequisite icon index needs a configured entry.
		SafeDockPrerequisiteGUIElements gui = Singleton<MapPopupGUISingleton>.Instance.PrerequisitesGUIElements.First(p => p.ID == guiComp.UIIndex);
		bool isPrerequisiteSatisfied = prerequisitesHandler.IsPrerequisiteSatisfied(guiComp.UIIndex);
		guiComp.Change(isPrerequisiteSatisfied? gui.SatisfiedIcon : gui.UnsatisfiedIcon);
		
		// The tooltip is a status line, a newline, then a per-index description. Indexes 0, 1, 2
		// and 3 use keys 02, 05, 03 and 04, and any other index gets only the status line and
		// newline.
		string tooltip = string.Empty;

		//Set icon tooltip text
		tooltip += isPrerequisiteSatisfied ? GetTooltip(tp_CREATESAFEDOCK_00) : GetTooltip(tp_CREATESAFEDOCK_01);
		tooltip += "\n";
		switch(guiComp.UIIndex) {
		case 0:{
			tooltip += GetTooltip(tp_CREATESAFEDOCK_02);
			break;
		}
		case 1:{
			tooltip += GetTooltip(tp_CREATESAFEDOCK_05);
			break;
		}
		case 2:{
			tooltip += GetTooltip(tp_CREATESAFEDOCK_03);
			break;
		}
		case 3:{
			tooltip += GetTooltip(tp_CREATESAFEDOCK_04);
			break;
		}
		}		
		guiComp.SetTooltipText(tooltip);
	}
	
	void UpdateHuntWhalesIcon(MapPopupSpriteGUIComponent guiComp)
	{
		bool active = Singleton<DBUtils>.Instance.IsShipOnActiveAndVisibleWhaleArea();
		guiComp.Change(active? Singleton<MapPopupGUISingleton>.Instance.HuntWhalesPrerequisiteSatisfied : Singleton<MapPopupGUISingleton>.Instance.HuntWhalesPrerequisiteUnsatisfied);
	}
	
	void UpdatePrerequisiteNumberBack(MapPopupSpriteGUIComponent guiComp)
	{
		int amount;
		// When GetPrerequisiteAmount reports no amount, the sprite is set to null so the
		// background disappears; the amount value itself is ignored here.
		guiComp.Change(prerequisitesHandler.GetPrerequisiteAmount(guiComp.UIIndex, out amount) ? Singleton<MapPopupGUISingleton>.Instance.AmountBackground : null);
	}
	
	void UpdatePrerequisiteNumber(MapPopupTextGUIComponent guiComp)
	{
		int amount;
		// Uses the same check as the background, so number and background appear together; an
		// amount of 3 is shown as "3".
		if(prerequisitesHandler.GetPrerequisiteAmount(guiComp.UIIndex, out amount))
			guiComp.Change(amount.ToString());
		else guiComp.Change(string.Empty);
	}
	
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// Routes by the integer ID from GetGuiID. OptionButton has no case, so button components
		// are not redrawn here, and each cast assumes the component class that matches its type.
		switch((int) comp.ID)
		{
			case (int) MapPopupGUIType.OptionText:
			{
				UpdateOptionText((MapPopupTextGUIComponent) comp.component);
				break;
			}
			case (int) MapPopupGUIType.EditableText:
			{
				UpdateEditableText((MapPopupTextGUIComponent) comp.component);
				break;
			}
			case (int) MapPopupGUIType.PrerequisiteIcon:
			{
				UpdatePrerequisiteIcon((MapPopupSpriteGUIComponent) comp.component);
				break;
			}
			case (int) MapPopupGUIType.PrerequisiteNumberBack:
			{
				UpdatePrerequisiteNumberBack((MapPopupSpriteGUIComponent) comp.component);
				break;
			}
			case (int) MapPopupGUIType.PrerequisiteNumber:
			{
				UpdatePrerequisiteNumber((MapPopupTextGUIComponent) comp.component);
				break;
			}
			case (int) MapPopupGUIType.HuntWhalesIcon:
			{
				UpdateHuntWhalesIcon((MapPopupSpriteGUIComponent) comp.component);
				break;
			}
		}


	}
	
	protected override void OnHoverNothing ()
	{
		// Acts only when something was highlighted, so hovering empty space again does not
		// re-dirty the option texts.
		if(optionHighlight != -1)
		{
			optionHighlight = -1;
			SetComponentsDirty((int) MapPopupGUIType.OptionText);
			HighlightObject.SetActive(false);
		}
	}

	protected override void UpdateAllGUIComponents ()
	{
	}
	
	/*****************ACTIONS********************/
	
	public bool OnClick(MapPopupButtonGUIComponent guiComp)
	{
		// Only OptionButton components act; other types report the click as unhandled with false.
		switch((MapPopupGUIType) guiComp.GUIType)
		{
			case MapPopupGUIType.OptionButton: 
			{
				return OnOptionButtonClick(guiComp);
			}
			default: break;
		}
		return false;
	}

	public bool OnHover(MapPopupButtonGUIComponent guiComp)
	{
		switch((MapPopupGUIType) guiComp.GUIType)
		{
			case MapPopupGUIType.OptionButton: 
			{
				return OnOptionButtonHover(guiComp);
			}
			default: break;
		}
		return false;
	}

	/// <summary>
	/// Returns false when the chosen option is blocked and true otherwise. In Basic mode, index 0
	/// drops anchor, 1 hunts whales, 2 opens safe-dock creation and any other index sails away. In
	/// CreatingSafeDock, 0 restarts name editing, 1 creates the dock and 2 returns to Basic.
	/// </summary>
	private bool OnOptionButtonClick(MapPopupButtonGUIComponent guiComp)
	{		
		if(guiComp.UIIndex == 0)
		{
			if(currentType == PopupType.Basic) {
				if(simEventManager.CanPauseMapPopup())
				{
					soundComp.PlayCloseSound();
					simEventManager.DropAnchor ();
				}
				else {
					return false;
				}
			}else{
				//Start editing safe dock naming
				EditableText.OnStartEdit(this.gameObject, SafeDockNameTextMesh);
			}
		}
		else if(guiComp.UIIndex == 1)
		{
			if(currentType == PopupType.Basic) {
				if(Singleton<DBUtils>.Instance.IsShipOnActiveAndVisibleWhaleArea())
				{
					if(simEventManager.CanPauseMapPopup())
					{
						simEventManager.HuntWhales ();
						soundComp.PlayCloseSound();
					}
				}
				else {
					return false;
				}
			}else{
				//Create safedock
				SafeDockSlot slot = Singleton<DBUtils>.Instance.GetAvailableSafeDockSlot();
				// The dock name is editText as last cached by UpdateEditableText, and the slot ID
				// comes from GetAvailableSafeDockSlot.
				factory.CreateSafeDock(slot.ID, editText);
				EditableText.StopEdit();
				soundComp.PlayCloseSound();
				simEventManager.HidePopup();
				
				Sound.PlayCreateSafeHarbor();
			}
		}
		else if(guiComp.UIIndex == 2)
		{
			if(currentType == PopupType.Basic) {
				//Check prerequisites
				for(int i = 0; i < prerequisitesHandler.Prerequisites.Count; i++)
				{
					//If prerequisite is not satisfied, block create safe dock option
					if(!prerequisitesHandler.IsPrerequisiteSatisfied(i)) return false;
				}
				
				//Show editable name
				ShowGUI(PopupType.CreatingSafeDock);
				EditableText.OnStartEdit(this.gameObject, SafeDockNameTextMesh);
				// Order matters: ShowGUI runs Init, which empties editText, so the random name is
				// assigned only after it and then loaded into the editor.
				editText = Singleton<DBUtils>.Instance.GetRandomSafeDockName();
				EditableText.ClearText(editText);
			}else{
				ShowGUI(PopupType.Basic);
			}
		}
		else
		{
			if(currentType == PopupType.Basic) {
				//Sail away
				soundComp.PlayCloseSound();
				simEventManager.HidePopup();
			}
		}
		return true;
	}
	
	private bool OnOptionButtonHover(MapPopupButtonGUIComponent guiComp)
	{
		// On a disabled option, hover returns false and leaves the current highlight as it is. On
		// an enabled one, it records the index and dirties the option texts, where
		// UpdateOptionText moves the highlight.
		if(IsOptionEnabled(guiComp.UIIndex))
		{
			optionHighlight = guiComp.UIIndex;
			SetComponentsDirty((int) MapPopupGUIType.OptionText);
			return true;
		}
		return false;
	}
	/*******************************************/
	
	protected override void Init()
	{		
		// Called by ShowGUI each time a mode opens, so the highlight and the typed name do not
		// carry over between modes.
		optionHighlight = -1;
		editText = string.Empty;
		SetAllComponentsDirty();
	}
	
	void LateUpdate()
	{
		// Consumes the close flag once, so a single Hide deactivates the popup objects on the next
		// LateUpdate.
		if(close)
		{
			close = false;
			HideGUI();
		}
		
		if(EditableText.IsEditing())
		{
			//This component is always refreshing while it is edited
			SetComponentsDirty((int) MapPopupGUIType.EditableText);
		}
	}
}
