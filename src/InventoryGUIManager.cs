/*
 * Drives the inventory panel for the captain's unlocked objects. Each button component forwards
 * hover and main clicks to the manager, which dispatches on GUIType. The manager updates hover and
 * selection indices and marks groups of components dirty by GUI id. UpdateGUIComponent redraws one
 * component's sprite, text or tooltip from that state. Assignment targets the captain or the
 * selected crew member through DBUtils.AssignObject and tells NavigationGUICoordinator. Closing is
 * deferred to LateUpdate through a flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reports GUIType as its GUI id and UIIndex as its index. The cast assumes Manager is an
/// InventoryGUIManager.
/// </summary>
public class InventoryButtonGUIComponent : GUIComponent {
	public int UIIndex;
	public InventoryGUIManager.InventoryGUIType GUIType;

	public override int GetGuiID() {
		return (int)GUIType;
	}
	
	public override int GetGuiIndex() {
		return UIIndex;
	}

	public override bool OnHover() {
		InventoryGUIManager manager = (InventoryGUIManager)Manager;
		return manager.OnHover(this);
	}
	
	public override bool OnClick(bool mainAction) {
		// Secondary actions are ignored and reported as unhandled.
		if (!mainAction) return false;

		InventoryGUIManager manager = (InventoryGUIManager)Manager;
		return manager.OnClick(this);
	}
}

/// <summary>
/// Sprite set for one object type; UpdateObjectIcon takes the first entry matching the slot's type
/// and uses the Big pair.
/// </summary>
[System.Serializable]
public class ObjectIcons {
	public ObjectsDB.ObjectType ObjectType;
	public Sprite BigSelected;
	public Sprite BigUnselected;
	public Sprite SmallSelected;
	public Sprite SmallUnselected;
}

public class InventoryGUIManager : GUIManager {
	/// <summary>
	/// These values double as GUI ids. The sprite and text entries are redrawn in
	/// UpdateGUIComponent. The Button entries are handled only by OnHover and OnClick.
	/// </summary>
	public enum InventoryGUIType {
		ObjectIcon = 0,
		ObjectSubIconLeft,
		ObjectSubIconRight,
		ObjectSubIconRightButton,
		ObjectIconButton,

		ObjectName,
		ObjectDescription,
		AssignBack,
		AssignText,
		AssignButton,

		CloseIcon,
		CloseButton,

		HelpIcon,
		HelpButton,
	}

	/// <summary>
	/// When true, assignment targets the captain (member -1) and the captain callbacks are used.
	/// Otherwise the target is the crew member selected in CrewGUI2.
	/// </summary>
	public bool CaptainInventory;

	public GameObject Blink;

	/// <summary>
	/// Tooltip keys are kept as string hash codes and passed to GetTooltip or GetFilledTooltip.
	/// </summary>
	private int tp_INVENTORY_00 = "INVENTORY_00".GetHashCode();
	private int tp_INVENTORY_01 = "INVENTORY_01".GetHashCode();
	private int tp_INVENTORY_02 = "INVENTORY_02".GetHashCode();
	private int tp_INVENTORY_03 = "INVENTORY_03".GetHashCode();
	private int tp_INVENTORY_04 = "INVENTORY_04".GetHashCode();
	private int tp_INVENTORY_05 = "INVENTORY_05".GetHashCode();
	private int tp_INVENTORY_06 = "INVENTORY_06".GetHashCode();

	private int tp_CLOSE_00 = "CLOSE_00".GetHashCode();

	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();

	/// <summary>
	/// Every ObjectType value except NoObject, rebuilt on each level load.
	/// </summary>
	private List<ObjectsDB.ObjectType> allObjects;

	private bool closeHovered;
	private bool assignHovered;
	/// <summary>
	/// Hover and selection values are positions in Captain.UnlockedObjects, matching a component's
	/// UIIndex. -1 means none.
	/// </summary>
	private int subIconAssignHovered;
	private int objectHovered;
	private int objectSelected;

	/// <summary>
	/// Set by a close click and consumed in LateUpdate, so hiding happens outside the click
	/// handler.
	/// </summary>
	private bool close;

	private bool helpHovered;

	private SimulationEventManager simEventManager;
	private TutorialPopupManager tutorialPopupManager;

	#region Affliction Component
	/// <summary>
	/// objectSelected starts at -1, so nothing is selected until a click or OnObjectSelected. Init
	/// does not reset it, so the selection survives hiding and showing.
	/// </summary>
	protected override void OnLevelLoaded() {
		base.OnLevelLoaded();

		allObjects = ((ObjectsDB.ObjectType[])System.Enum.GetValues(typeof(ObjectsDB.ObjectType))).ToList();
		allObjects.Remove(ObjectsDB.ObjectType.NoObject);

		objectSelected = -1;

		simEventManager = FindObjectOfType<SimulationEventManager>();
		tutorialPopupManager = FindObjectOfType<TutorialPopupManager>();
	}

	/// <summary>
	/// Child 0 holds the visible panel; IsShown reads its activeInHierarchy.
	/// </summary>
	public override void ShowGUI() {
		transform.GetChild(0).gameObject.SetActive(true);
		Init();
		base.ShowGUI();
	}

	public override void HideGUI() {
		transform.GetChild(0).gameObject.SetActive(false);
		if (CaptainInventory) {
			Singleton<NavigationGUICoordinator>.Instance.OnCaptainObjectClosed();
		} else {
			Singleton<NavigationGUICoordinator>.Instance.OnCrewObjectClosed();
		}
		base.HideGUI();
	}

	public bool IsShown() {
		return transform.GetChild(0).gameObject.activeInHierarchy;
	}
	#endregion

	public void OnObjectSelected(ObjectsDB.ObjectType objectType) {
		// IndexOf gives -1 for a type that is not unlocked, and every updater treats that as no
		// selection.
		objectSelected = gameDB.Captain.UnlockedObjects.IndexOf(objectType);

		SetAllComponentsDirty();
	}

	public void OnPersonChange(int memberIndex) {
		// Only the crew inventory closes when the person changes; a memberIndex of -1 leaves it
		// open.
		if (!CaptainInventory && memberIndex != -1) {
			HideGUI();
		}
	}

	/// <summary>
	/// Returns -1 for the captain, the hired member's ID for the crew selected in CrewGUI2, or
	/// int.MaxValue when no hired member matches. int.MaxValue means no target and disables
	/// assignment; the owner lookups use the same value for an unowned object.
	/// </summary>
	private int GetTargetMember() {
		if (CaptainInventory) return -1;
		CrewMember cm = gameDB.GetHiredMember(Singleton<NavigationGUICoordinator>.Instance.CrewGUI2.CrewSelected);
		if (cm != null) return cm.ID;
		return int.MaxValue;
	}

	private void UpdateObjectIcon(InventorySpriteGUIComponent guiComp) {
		string tooltipText = string.Empty;

		// Slots past the unlocked count are emptied and hidden, so only as many icons show as
		// there are unlocked objects.
		if (guiComp.UIIndex >= gameDB.Captain.UnlockedObjects.Count) {
			guiComp.Change(null);
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(tooltipText);
			return;
		}

		// First throws if no ObjectIcons entry exists for an unlocked type. The big sprite is
		// highlighted when the slot is hovered or selected.
		ObjectIcons oi = Singleton<InventoryGUISingleton>.Instance.ObjectGUIElements.First(o => o.ObjectType == gameDB.Captain.UnlockedObjects[guiComp.UIIndex]);
		guiComp.Change(objectHovered == guiComp.UIIndex || objectSelected == guiComp.UIIndex ? oi.BigSelected : oi.BigUnselected);
		guiComp.gameObject.SetActive(true);

		ObjectSpec temp = gameStaticDB.Objects.Specs.First(s => s.ObjectType == gameDB.Captain.UnlockedObjects[guiComp.UIIndex]);
		tooltipText += GetFilledTooltip(tp_INVENTORY_00, new string[] {temp.Name});
		tooltipText += "\n";
		// The tooltip is built from the name line, then the owner's name or the unowned text, then
		// a separator and a fixed hint.
		int ownerID = Singleton<DBUtils>.Instance.GetMemberOwningObject(gameDB.Captain.UnlockedObjects[guiComp.UIIndex]);
		if (ownerID != int.MaxValue) {
			tooltipText += GetFilledTooltip(tp_INVENTORY_02, new string[] {Singleton<DBUtils>.Instance.GetMemberName(ownerID)});
		} else {
			tooltipText += GetTooltip(tp_INVENTORY_01);
		}
		tooltipText += "\n---\n";
		tooltipText += GetTooltip(tp_INVENTORY_03);
		guiComp.SetTooltipText(tooltipText);
	}

	private void UpdateObjectSubIconLeft(InventorySpriteGUIComponent guiComp) {
		string tooltipText = string.Empty;

		// Unlike the other slot updaters, this one only clears the sprite and leaves the object
		// active.
		if (guiComp.UIIndex >= gameDB.Captain.UnlockedObjects.Count) {
			guiComp.Change(null);
			guiComp.SetTooltipText(tooltipText);
			return;
		}

		int ownerID = Singleton<DBUtils>.Instance.GetMemberOwningObject(gameDB.Captain.UnlockedObjects[guiComp.UIIndex]);

		// Shows the assigned marker only when some member owns the object.
		guiComp.Change(ownerID != int.MaxValue ? Singleton<InventoryGUISingleton>.Instance.AssignedSubIcon : null);

		if (ownerID != int.MaxValue) {
			tooltipText += GetFilledTooltip(tp_INVENTORY_05, new string[] {Singleton<DBUtils>.Instance.GetMemberName(ownerID)});
		}

		guiComp.SetTooltipText(tooltipText);

	}

	private void UpdateObjectSubIconRight(InventorySpriteGUIComponent guiComp) {
		string tooltipText = string.Empty;

		if (guiComp.UIIndex >= gameDB.Captain.UnlockedObjects.Count) {
			guiComp.Change(null);
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(tooltipText);
			return;
		}

		int memberID = GetTargetMember();
		// The assign arrow is hidden when there is no target or the target already owns the
		// object. Example: crew member 3 is selected; an object owned by 3 hides the arrow, while
		// one owned by 5 or by nobody shows it.
		if (memberID == int.MaxValue || Singleton<DBUtils>.Instance.GetMemberOwningObject(gameDB.Captain.UnlockedObjects[guiComp.UIIndex]) == memberID) {
			guiComp.Change(null);
			guiComp.gameObject.SetActive(false);
			guiComp.SetTooltipText(tooltipText);
			return;
		}

		// Highlighted only for the slot whose arrow is under the pointer.
		guiComp.Change(
			guiComp.UIIndex == subIconAssignHovered ?
				Singleton<InventoryGUISingleton>.Instance.AssignableSubIconSelected :
				Singleton<InventoryGUISingleton>.Instance.AssignableSubIconUnselected
		);
		guiComp.gameObject.SetActive(true);

		ObjectSpec temp = gameStaticDB.Objects.Specs.First(s => s.ObjectType == gameDB.Captain.UnlockedObjects[guiComp.UIIndex]);
		tooltipText += GetFilledTooltip(tp_INVENTORY_04, new string[] {temp.Name, Singleton<DBUtils>.Instance.GetMemberName(memberID)});
		guiComp.SetTooltipText(tooltipText);
	}

	private void UpdateObjectName(InventoryTextGUIComponent guiComp) {

		// With no selection, the name and description are blank.
		if (objectSelected == -1) {
			guiComp.Change(string.Empty);
			return;
		}

		ObjectSpec temp = gameStaticDB.Objects.Specs.First(s => s.ObjectType == gameDB.Captain.UnlockedObjects[objectSelected]);
		guiComp.Change(temp.Name);

	}

	private void UpdateObjectDescription(InventoryTextGUIComponent guiComp) {

		if (objectSelected == -1) {
			guiComp.Change(string.Empty);
			return;
		}

		ObjectSpec temp = gameStaticDB.Objects.Specs.First(s => s.ObjectType == gameDB.Captain.UnlockedObjects[objectSelected]);
		guiComp.Change(temp.Description);

	}

	private void UpdateAssignBack(InventorySpriteGUIComponent guiComp) {
		string tooltipText = string.Empty;

		// Assign looks disabled with no selection, no target, or when the target already has the
		// object. OnAssignHover uses CanAssignObject for its own test.
		if (objectSelected == -1 ||
				GetTargetMember() == int.MaxValue ||
				Singleton<DBUtils>.Instance.GetMemberHasObject(gameDB.Captain.UnlockedObjects[objectSelected], GetTargetMember())) {
			guiComp.Change(Singleton<InventoryGUISingleton>.Instance.AssignButtonDisabled);
			guiComp.SetTooltipText(tooltipText);
			return;
		}

		guiComp.Change(assignHovered ? Singleton<InventoryGUISingleton>.Instance.AssignButtonSelected : Singleton<InventoryGUISingleton>.Instance.AssignButtonUnselected);

		tooltipText += GetTooltip(tp_INVENTORY_06);

		guiComp.SetTooltipText(tooltipText);
	}

	private void UpdateAssignText(InventoryTextGUIComponent guiComp) {
		guiComp.Change(Singleton<InventoryGUISingleton>.Instance.AssignText);

		// Same disabled test as UpdateAssignBack, applied to the text colour; the two must stay in
		// step.
		if (objectSelected == -1 ||
				GetTargetMember() == int.MaxValue ||
				Singleton<DBUtils>.Instance.GetMemberHasObject(gameDB.Captain.UnlockedObjects[objectSelected], GetTargetMember())) {
			guiComp.ChangeColor(Singleton<InventoryGUISingleton>.Instance.AssignDisabled);
			return;
		}

		guiComp.ChangeColor(assignHovered ? Singleton<InventoryGUISingleton>.Instance.AssignSelected : Singleton<InventoryGUISingleton>.Instance.AssignUnselected);
	}

	private void UpdateCloseIcon(InventorySpriteGUIComponent guiComp) {
		guiComp.Change(closeHovered ? Singleton<CaptainGUISingleton>.Instance.CloseActive : Singleton<CaptainGUISingleton>.Instance.CloseInactive);

		string tooltipText = GetTooltip(tp_CLOSE_00);
		guiComp.SetTooltipText(tooltipText);
	}

	private void UpdateHelpIcon(InventorySpriteGUIComponent guiComp) {
		// When tutorial popups cannot be shown, the disabled sprite and other tooltip are used
		// whatever the hover state.
		if (!simEventManager.CanShowTutorialPopup()) {
			guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
			return;
		}
		guiComp.Change(helpHovered ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
		guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
	}

	#region IGUICoordinator
	/// <summary>
	/// Does nothing; all drawing is done per component in UpdateGUIComponent.
	/// </summary>
	protected override void UpdateAllGUIComponents() {
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
		// Dispatches on GUI id, and each cast must match the component class for that id. Button
		// ids have no case and are never redrawn here.
		switch (comp.component.GetGuiID()) {
		case (int)InventoryGUIType.ObjectIcon:
			UpdateObjectIcon((InventorySpriteGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.ObjectSubIconLeft:
			UpdateObjectSubIconLeft((InventorySpriteGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.ObjectSubIconRight:
			UpdateObjectSubIconRight((InventorySpriteGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.ObjectName:
			UpdateObjectName((InventoryTextGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.ObjectDescription:
			UpdateObjectDescription((InventoryTextGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.AssignBack:
			UpdateAssignBack((InventorySpriteGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.AssignText:
			UpdateAssignText((InventoryTextGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.CloseIcon:
			UpdateCloseIcon((InventorySpriteGUIComponent)comp.component);
			break;
		case (int)InventoryGUIType.HelpIcon:
			UpdateHelpIcon((InventorySpriteGUIComponent)comp.component);
			break;
		}
	}
	#endregion

	#region Hover
	/// <summary>
	/// Each handler returns whether the hover was consumed.
	/// </summary>
	public bool OnHover(InventoryButtonGUIComponent guiComp) {
		switch (guiComp.GUIType) {
		case InventoryGUIType.ObjectIconButton:
			return OnObjectIconHover(guiComp);
		case InventoryGUIType.ObjectSubIconRightButton:
			return OnObjectSubIconRightHover(guiComp);
		case InventoryGUIType.AssignButton:
			return OnAssignHover(guiComp);
		case InventoryGUIType.CloseButton:
			return OnCloseHover(guiComp);
		case InventoryGUIType.HelpButton:
			return OnHelpHover(guiComp);
		default:
			return false;
		}
	}

	public bool OnClick(InventoryButtonGUIComponent guiComp) {
		switch (guiComp.GUIType) {
		case InventoryGUIType.ObjectIconButton:
			return OnObjectIconClick(guiComp);
		case InventoryGUIType.ObjectSubIconRightButton:
			return OnObjectSubIconRightClick(guiComp);
		case InventoryGUIType.AssignButton:
			return OnAssignClick(guiComp);
		case InventoryGUIType.CloseButton:
			return OnCloseClick(guiComp);
		case InventoryGUIType.HelpButton:
			return OnHelpClick(guiComp);
		default:
			return false;
		}
	}

	/// <summary>
	/// Clears each hover value and dirties only the groups whose state actually changed.
	/// </summary>
	protected override void OnHoverNothing() {
		if (closeHovered) {
			closeHovered = false;
			SetComponentsDirty((int)InventoryGUIType.CloseIcon);
		}
		if (helpHovered) {
			helpHovered = false;
			SetComponentsDirty((int)InventoryGUIType.HelpIcon);
		}
		if (assignHovered) {
			assignHovered = false;
			SetComponentsDirty((int)InventoryGUIType.AssignBack);
			SetComponentsDirty((int)InventoryGUIType.AssignText);
		}
		if (subIconAssignHovered != -1) {
			subIconAssignHovered = -1;
			SetComponentsDirty((int)InventoryGUIType.ObjectSubIconRight);
		}
		if (objectHovered != -1) {
			objectHovered = -1;
			SetComponentsDirty((int)InventoryGUIType.ObjectIcon);
		}
	}

	/// <summary>
	/// Hovering an icon and hovering an assign arrow exclude each other. Both groups are dirtied so
	/// the old highlight is cleared.
	/// </summary>
	private bool OnObjectIconHover(InventoryButtonGUIComponent guiComp) {
		objectHovered = guiComp.UIIndex;
		subIconAssignHovered = -1;
		SetComponentsDirty((int)InventoryGUIType.ObjectIcon);
		SetComponentsDirty((int)InventoryGUIType.ObjectSubIconRight);
		return true;
	}

	private bool OnObjectSubIconRightHover(InventoryButtonGUIComponent guiComp) {
		subIconAssignHovered = guiComp.UIIndex;
		objectHovered = -1;
		SetComponentsDirty((int)InventoryGUIType.ObjectSubIconRight);
		SetComponentsDirty((int)InventoryGUIType.ObjectIcon);
		return true;
	}

	private bool OnAssignHover(InventoryButtonGUIComponent guiComp) {
		// Hover is refused, leaving the button plain, when nothing is selected or DBUtils rejects
		// giving the object to the target.
		if (objectSelected == -1 || !Singleton<DBUtils>.Instance.CanAssignObject(gameDB.Captain.UnlockedObjects[objectSelected], GetTargetMember())) return false;
		assignHovered = true;
		SetComponentsDirty((int)InventoryGUIType.AssignBack);
		SetComponentsDirty((int)InventoryGUIType.AssignText);
		return true;
	}

	private bool OnCloseHover(InventoryButtonGUIComponent guiComp) {
		closeHovered = true;
		SetComponentsDirty((int)InventoryGUIType.CloseIcon);
		return true;
	}
	#endregion

	#region Click
	/// <summary>
	/// A new selection changes the name, description and assign state, so every component is
	/// dirtied.
	/// </summary>
	private bool OnObjectIconClick(InventoryButtonGUIComponent guiComp) {
		objectSelected = guiComp.UIIndex;

		SetAllComponentsDirty();
		return true;
	}

	private bool OnObjectSubIconRightClick(InventoryButtonGUIComponent guiComp) {

		// The arrow assigns its own slot's object without needing a selection, then selects that
		// slot. A failed assignment changes nothing and reports the click as unhandled.
		if (Singleton<DBUtils>.Instance.AssignObject(gameDB.Captain.UnlockedObjects[guiComp.UIIndex], GetTargetMember())) {
			objectSelected = guiComp.UIIndex;
			if (CaptainInventory) {
				Singleton<NavigationGUICoordinator>.Instance.OnCaptainObjectChanged();
			} else {
				Singleton<NavigationGUICoordinator>.Instance.OnCrewObjectChanged();
			}
			SetAllComponentsDirty();
			return true;
		}

		return false;
	}

	private bool OnAssignClick(InventoryButtonGUIComponent guiComp) {
		// Needs a selection. The target comes from GetTargetMember, which may be int.MaxValue when
		// there is none.
		if (objectSelected == -1) return false;

		if (Singleton<DBUtils>.Instance.AssignObject(gameDB.Captain.UnlockedObjects[objectSelected], GetTargetMember())) {
			if (CaptainInventory) {
				Singleton<NavigationGUICoordinator>.Instance.OnCaptainObjectChanged();
			} else {
				Singleton<NavigationGUICoordinator>.Instance.OnCrewObjectChanged();
			}
			SetAllComponentsDirty();
			return true;
		}

		return false;
	}

	private bool OnCloseClick(InventoryButtonGUIComponent guiComp) {
		close = true;
		return true;
	}

	private bool OnHelpHover(InventoryButtonGUIComponent guiComp) {
		helpHovered = true;
		SetComponentsDirty((int)InventoryGUIType.HelpIcon);
		// helpHovered is set even when help is unavailable; the return value says whether the
		// hover counts.
		return simEventManager.CanShowTutorialPopup();
	}

	private bool OnHelpClick(InventoryButtonGUIComponent guiComp) {
		if (!simEventManager.CanShowTutorialPopup()) return false;

		tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.Inventory, 0);
		SetComponentsDirty((int)InventoryGUIType.HelpButton);
		return true;
	}
	#endregion

	/// <summary>
	/// Resets hover state on each show while keeping objectSelected.
	/// </summary>
	protected override void Init() {
		closeHovered = false;
		assignHovered = false;
		subIconAssignHovered = -1;
		objectHovered = -1;
		SetAllComponentsDirty();
	}

	/// <summary>
	/// Clearing the flag before HideGUI means each close click hides the panel once.
	/// </summary>
	private void LateUpdate() {
		if (close) {
			close = false;
			HideGUI();
		}
	}
}
