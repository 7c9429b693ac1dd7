/*
 * Drives the ship panel of the navigation screen, in a collapsed and an expanded form. It shows
 * ship stats, cargo, rationing toggles, status icons and crew compartment slots, and lets the
 * player drag crew and the captain between slots. Each on-screen element is tagged with a
 * ShipGUIType ID, and UpdateGUIComponent redraws an element only after its ID is marked dirty.
 * LateUpdate re-dirties the live stats every frame and clears short-lived hover, highlight and
 * close state. Hover, click and drag callbacks change the private slot and hover fields, write
 * assignments to gameDB.Ship, and report selection changes to NavigationGUICoordinator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


/// <summary>
/// Derives from GUIManager, which supplies the tagged component lookup (GetGUIComponentsByID),
/// dirty marking, dragging helpers and tooltip lookup by hashed key that every method here relies
/// on.
/// </summary>
public class ShipGUIManager : GUIManager
{

	//sub-classes
	public enum ShipGUIType
	{
		ShipType,
		Speed,
		Hull,
		Morale,
		Crew,
		ShipName,
		Ship,
		Compartment,
		Slot,
		DraggingSlot,
		CargoNumber,
		CargoLeft,
		TabButton,
		TabSprite,
		HourglassButton,
		CloseButton,
		HourglassIcon,
		CloseIcon,
		ExpandButton,
		ExpandSprite,
		CargoIcon,
		RationingButton,
		RationingIcon,
		CargoCurrent,
		CargoTotal,
		HullCompact,
		ShipIcon,
		ShipQualityIcon,
		HullChangeIcon,
		DeliveryCargoNumber,
		CrewBox,
		ExpandText,
		ExpandOverlay,
		HelpButton,
		HelpIcon,
		StatusIcon,
		ResourceNotification
	}

	/// <summary>
	/// Each value has a private method named ShipStatus_ plus the value's name. GetStatusElements
	/// calls them in declaration order, so this order is also the left-to-right order of the active
	/// status icons.
	/// </summary>
	public enum ShipStatusType
	{
		WindsAndSailing,
		WeatherModifier,
		NavigationModifier,
		Whaling,
		Harboring,
		Wearing
	}
	
	//game objects
	public GameObject DragSlot = null;
	/// <summary>
	/// Parent transform for the ship prefab that UpdateShip instantiates; the current ship's
	/// ShipGUIComponent is looked up under it.
	/// </summary>
	public GameObject ShipUI = null;
	/// <summary>
	/// ClosedGUI and ExpandedGUI are always switched to opposite states by SetExpanded, and
	/// ExpandedGUI's activeInHierarchy is read as the "expanded" flag elsewhere.
	/// </summary>
	public GameObject ClosedGUI = null;
	public GameObject ExpandedGUI = null;
	public WindsManager WindManager = null;
	/// <summary>
	/// Supplies the heading for the wind status and the sub-path count that gates resource
	/// notifications.
	/// </summary>
	public ShipNavigation Ship = null;//working ship navigation component
	/// <summary>
	/// When set, UpdateExpandOverlay shows the expand overlay while the expand button is not
	/// hovered.
	/// </summary>
	public bool BlinkExpand = false;
	/// <summary>
	/// Compared in UpdateCompartment against an assignment's CrewIndex, which holds a crew member
	/// ID, or -1 for the captain.
	/// </summary>
	public int BlinkCrew = 0;
	/// <summary>
	/// Every slot of the compartment equal to this value blinks unless that slot is highlighted;
	/// NoCompartment matches no bound compartment, because unbound GUIs hide their slots.
	/// </summary>
	public ShipsDB.ShipCompartmentType BlinkCompartment = ShipsDB.ShipCompartmentType.NoCompartment;
	/// <summary>
	/// Checked by CanDrag, so setting it blocks every new slot or crew-box drag.
	/// </summary>
	public bool DisableDrag = false;
	/// <summary>
	/// Blocks expanding the panel from the expand button and from the ship hotkey.
	/// </summary>
	public bool CantOpen = false;

	//effects
	public GameObject CompartmentBlink;
	public GameObject ShipStatusBlink;
	public GameObject ResourcesBlink;
	/// <summary>
	/// One-shot highlight effect moved onto a single slot's position and triggered by SelectMember
	/// and DoBlinkCompartment.
	/// </summary>
	public GameObject CompartmentBlinkOne;

	//resource change indicators
	public List<ResourceChangeEffectTexts> ResourceEffectTexts = null;

	//internal
	private ShipSlotGUIComponent SlotDragStart = null;
	/// <summary>
	/// Slot the dragged occupant is currently over; UpdateCompartment draws it focused, and leaving
	/// every slot or ending the drag resets it to null.
	/// </summary>
	private ShipSlotGUIComponent SlotDraggedOver = null;
	/// <summary>
	/// Slot of the last selected occupant; drawn focused until another click or a drag start
	/// replaces it.
	/// </summary>
	private ShipSlotGUIComponent SlotClicked = null;
	/// <summary>
	/// Slot drawn highlighted because of a hover; LateUpdate clears it at any frame's end where
	/// compartmentHighlightThisFrame is false.
	/// </summary>
	private ShipSlotGUIComponent SlotHighlight = null;
	/// <summary>
	/// -1 means no tab is hovered; LateUpdate puts it back to -1 every frame.
	/// </summary>
	private int tabIndexHighlight;
	private bool closeHovered = false;
	/// <summary>
	/// Set by the close button and used by LateUpdate, which then collapses the panel and resets
	/// the flag.
	/// </summary>
	private bool close = false;
	private bool hourglassHovered = false;
	/// <summary>
	/// UIIndex of the hovered rationing button, or -1 once OnHoverNothing runs;
	/// UpdateRationingButton compares it against each button's UIIndex.
	/// </summary>
	private int rationingSelected;
	private bool expandHovered = false;
	private bool helpHovered = false;
	/// <summary>
	/// Set by HighlightMember and cleared by UpdateCompartment; LateUpdate drops SlotHighlight
	/// whenever it finds this flag false.
	/// </summary>
	private bool compartmentHighlightThisFrame = false;
	/// <summary>
	/// Animator parameter hashes computed once: "Highlight" triggers the slot blink, "StartText"
	/// starts a resource change text.
	/// </summary>
	private int highlightHash = Animator.StringToHash("Highlight");
	private int startTextHash = Animator.StringToHash("StartText");

	private NavigationModifiersManager modifiersManager;
	private SimulationEventManager simEventManager;
	private StringBuilder tooltip = null;
	private TutorialPopupManager tutorialPopupManager = null;

	/// <summary>
	/// One action per ShipStatusType, indexed by the enum's integer value, so the entries must line
	/// up with the ShipStatus_ methods in enum order.
	/// </summary>
	private UnityEngine.Events.UnityAction[] StatusCallbacks = null;
	/// <summary>
	/// Shared output of the ShipStatus_ methods: each writes the matching status element, or null
	/// when that status is inactive, and GetStatusElements reads it right after each call.
	/// </summary>
	private ShipStatusGUIElements out_Status = null;
	private ShipStatusType[] AllShipStatusTypes = null;
	/// <summary>
	/// Result of the last GetStatusElements run, reused while Time.time has not changed, so all
	/// status icons drawn in one frame share one evaluation.
	/// </summary>
	private List<ShipStatusGUIElements> statusCache = null;
	/// <summary>
	/// Time.time of the cached evaluation; Init sets float.MaxValue so the first request always
	/// rebuilds the list.
	/// </summary>
	private float statusCacheTime;

	//tooltips keys
	private int tp_SHIP_00 = "SHIP_00".GetHashCode();
	private int tp_SHIP_01 = "SHIP_01".GetHashCode();
	private int tp_SHIP_02 = "SHIP_02".GetHashCode();
	private int tp_SHIP_03 = "SHIP_03".GetHashCode();
	private int tp_SHIP_04 = "SHIP_04".GetHashCode();
	private int tp_SPEED_00 = "SPEED_00".GetHashCode();
	private int tp_SPEED_01 = "SPEED_01".GetHashCode();
	private int tp_SPEED_02 = "SPEED_02".GetHashCode();
	private int tp_SPEED_03 = "SPEED_03".GetHashCode();
	private int tp_SPEED_04 = "SPEED_04".GetHashCode();
	private int tp_SPEED_05 = "SPEED_05".GetHashCode();
	private int tp_SPEED_06 = "SPEED_06".GetHashCode();
	private int tp_SPEED_07 = "SPEED_07".GetHashCode();
	private int tp_SPEED_08 = "SPEED_08".GetHashCode();
	private int tp_HULL_00 = "HULL_00".GetHashCode();
	private int tp_HULL_01 = "HULL_01".GetHashCode();
	private int tp_HULL_02 = "HULL_02".GetHashCode();
	private int tp_CREW_00 = "CREW_00".GetHashCode();
	private int tp_RESOURCES_00 = "RESOURCES_00".GetHashCode();
	private int tp_RESOURCES_01 = "RESOURCES_01".GetHashCode();
	private int tp_RESOURCES_02 = "RESOURCES_02".GetHashCode();
	private int tp_RESOURCES_03 = "RESOURCES_03".GetHashCode();
	private int tp_RESOURCES_04 = "RESOURCES_04".GetHashCode();
	private int tp_RESOURCES_05 = "RESOURCES_05".GetHashCode();
	private int tp_RATIONING_00 = "RATIONING_00".GetHashCode();
	private int tp_RATIONING_01 = "RATIONING_01".GetHashCode();
	private int tp_RATIONING_02 = "RATIONING_02".GetHashCode();
	private int tp_RATIONING_03 = "RATIONING_03".GetHashCode();
	private int tp_CREWMORALE_00 = "CREWMORALE_00".GetHashCode();
	private int tp_CREWMORALE_01 = "CREWMORALE_01".GetHashCode();
	private int tp_CARGO_00 = "CARGO_00".GetHashCode();
	private int tp_CARGO_01 = "CARGO_01".GetHashCode();
	private int tp_CARGO_02 = "CARGO_02".GetHashCode();
	private int tp_CARGO_04 = "CARGO_04".GetHashCode();
	private int tp_CARGO_05 = "CARGO_05".GetHashCode();
	private int tp_CARGO_06 = "CARGO_06".GetHashCode();
	private int tp_HOURGLASS_00 = "HOURGLASS_00".GetHashCode();
	private int tp_HOURGLASS_01 = "HOURGLASS_01".GetHashCode();
	private int tp_CLOSE_00 = "CLOSE_00".GetHashCode();
	private int tp_EXPAND_00 = "EXPAND_00".GetHashCode();
	private int tp_HELP_00 = "HELP_00".GetHashCode();
	private int tp_HELP_01 = "HELP_01".GetHashCode();

	/// <summary>
	/// Runs the setup in an order that matters: the tooltip builder exists before any update needs
	/// it, the base setup runs through OnShowUI, the scene managers and status callbacks are
	/// resolved, and Init comes last because it dirties every component through CheckShipType.
	/// </summary>
	protected override void OnLevelLoaded()
	{
		// A single builder reused by every tooltip method: each clears it with Length = 0 and
		// reads it with ToString before another method reuses it.
		tooltip = new StringBuilder(1000);

		OnShowUI();

		modifiersManager = UnityEngine.Object.FindObjectOfType<NavigationModifiersManager>();
		tutorialPopupManager = UnityEngine.Object.FindObjectOfType<TutorialPopupManager>();
		simEventManager = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();
		// Binds the private ShipStatus_ methods by name prefix, one per ShipStatusType value.
		StatusCallbacks = Utils.GetActionsFromEnum<ShipStatusType>(this, "ShipStatus_");
		AllShipStatusTypes = (ShipStatusType[])Enum.GetValues(typeof(ShipStatusType));

		// Initialises the cache time and tab state, builds the ship prefab, binds compartments and
		// marks every component dirty.
		Init();
	}

	/// <summary>
	/// Deactivates the whole manager object once the level is gone.
	/// </summary>
	void OnLevelUnloaded()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// True from a successful OnDragStart until OnDragCancelled or OnDragSuccessful clears
	/// SlotDragStart.
	/// </summary>
	public bool IsDraggingSlot()
	{
		return SlotDragStart != null;
	}

	//ship status types
	private void ShipStatus_WindsAndSailing()
	{
		// No wind yet means no wind status icon.
		if (WindManager.LastWind == null)
		{
			out_Status = null;
			return;
		}

		Vector2 dir = Ship.GetDirection();
		var windDir = WindManager.GetDirectionFromVector(dir);
		var curStatus = WindManager.GetSailingStatus(WindManager.LastWind.Direction, windDir);

		// A calm wind is matched on intensity alone; any other wind also needs the sailing status
		// computed from the wind direction and the ship's heading, carried in Index2. First throws
		// if StatusGuiElements has no matching entry, so the table must cover every intensity and
		// sailing status combination that can occur.
		if (WindManager.LastWind.Intensity == 0)
		{
			out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
			{
				return s.Status == ShipStatusType.WindsAndSailing && s.Index1 == (int)(WindManager.LastWind.Intensity);
			});
		}
		else
		{
			out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
			{
				return s.Status == ShipStatusType.WindsAndSailing && s.Index1 == (int)(WindManager.LastWind.Intensity) && s.Index2 == (int)curStatus;
			});
		}
	}
	/// <summary>
	/// Reports the first storm, fog or rough water modifier on the ship that is both visible and
	/// revealed by fog of war, or any such modifier when the ShowAllModifiers debug flag is on.
	/// Only modifiers[0] picks the icon, through its type stored in Index1.
	/// </summary>
	private void ShipStatus_WeatherModifier()
	{
		List<Modifier> modifiers = modifiersManager.GetModifiersOnShip().Where(m =>
		{
			return (m.Type == ModifierInfo.ModifierType.Storm ||
					m.Type == ModifierInfo.ModifierType.Fog ||
					m.Type == ModifierInfo.ModifierType.RoughWater) && ((m.Visible && m.FogOfWarVisible) || gameStaticDB.Debug.ShowAllModifiers);
		}).ToList();

		if (modifiers.Count == 0)
		{
			out_Status = null;
			return;
		}

		out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
		{
			return s.Status == ShipStatusType.WeatherModifier && s.Index1 == (int)(modifiers[0].Type);
		});
	}
	/// <summary>
	/// Same scheme as the weather status, for perilous waters, perilous seabed and icebergs.
	/// </summary>
	private void ShipStatus_NavigationModifier()
	{
		List<Modifier> modifiers = modifiersManager.GetModifiersOnShip().Where(m =>
		{
			return (m.Type == ModifierInfo.ModifierType.PerilousWaters ||
					m.Type == ModifierInfo.ModifierType.PerilousSeabed ||
					m.Type == ModifierInfo.ModifierType.Icebergs) && ((m.Visible && m.FogOfWarVisible) || gameStaticDB.Debug.ShowAllModifiers);
		}).ToList();

		if (modifiers.Count == 0)
		{
			out_Status = null;
			return;
		}

		out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
		{
			return s.Status == ShipStatusType.NavigationModifier && s.Index1 == (int)(modifiers[0].Type);
		});
	}
	/// <summary>
	/// Counts a whaling area only if DBUtils reports it active by modifier ID, on top of the same
	/// visibility rule; the first match's type selects the icon.
	/// </summary>
	private void ShipStatus_Whaling()
	{
		List<Modifier> modifiers = modifiersManager.GetModifiersOnShip().Where(m =>
		{
			return ModifierInfo.IsWhalingArea(m.Type) && Singleton<DBUtils>.Instance.IsWhalingAreaActive(m.ID) && ((m.Visible && m.FogOfWarVisible) || gameStaticDB.Debug.ShowAllModifiers);
		}).ToList();

		if (modifiers.Count == 0)
		{
			out_Status = null;
			return;
		}

		out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
		{
			return s.Status == ShipStatusType.Whaling && s.Index1 == (int)(modifiers[0].Type);
		});
	}
	/// <summary>
	/// Shows the single Harboring element whenever DBUtils returns an available safe dock slot.
	/// </summary>
	private void ShipStatus_Harboring()
	{
		SafeDockSlot available = Singleton<DBUtils>.Instance.GetAvailableSafeDockSlot();

		if (available == null)
		{
			out_Status = null;
			return;
		}

		out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
		{
			return s.Status == ShipStatusType.Harboring;
		});
	}
	/// <summary>
	/// Shows the Wearing element when the ship repairs nothing per day; any positive repair rate
	/// hides it.
	/// </summary>
	private void ShipStatus_Wearing()
	{
		float repaired = Singleton<DBUtils>.Instance.GetShipRepairedPerDay();
		
		if (repaired > 0f)
		{
			out_Status = null;
			return;
		}

		out_Status = Singleton<ShipGUISingleton>.Instance.StatusGuiElements.First(s =>
		{
			return s.Status == ShipStatusType.Wearing;
		});
	}

	/// <summary>
	/// Runs every status callback in enum order and collects the non-null results, so the list
	/// holds only active statuses. For example, with only weather and wearing active the list is
	/// [weather, wearing], and UpdateStatusIcon fills icons 0 and 1 and blanks the rest.
	/// </summary>
	private List<ShipStatusGUIElements> GetStatusElements()
	{
		// Cache hit when the last evaluation happened at the same Time.time, the case for the
		// several StatusIcon components redrawn in one frame.
		if (statusCacheTime == Time.time)
		{
			return statusCache;
		}

		List<ShipStatusGUIElements> status = new List<ShipStatusGUIElements>();

		foreach (ShipStatusType shipStatusType in AllShipStatusTypes)
		{
			// The callback writes out_Status, which is read on the next line before the next
			// callback overwrites it.
			StatusCallbacks[(int)shipStatusType].Invoke();

			if(out_Status != null)
			{
				status.Add(out_Status);
			}
		}

		statusCacheTime = Time.time;
		statusCache = status;

		return status;
	}

	/// <summary>
	/// Re-runs the base class's level setup; ShowUI calls it after reactivating the panel.
	/// </summary>
	public void OnShowUI()
	{
		base.OnLevelLoaded();
	}
	
	/// <summary>
	/// Reports the expanded state only; the collapsed panel counts as not shown.
	/// </summary>
	public bool IsShown()
	{
		return ExpandedGUI.activeInHierarchy;
	}

	/// <summary>
	/// Deactivates the first child, which hides both panel forms without changing which one is
	/// expanded; ShowUI reverses it.
	/// </summary>
	public void Hide()
	{
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public ShipSlotGUIComponent GetSlotFromAssignment(CrewRoomAssignment assignment)
	{
		return GetSlotFromCompartment(assignment.Compartment, assignment.Slot);
	}

	/// <summary>
	/// Finds the compartment GUI currently bound to the given compartment, then its slot whose
	/// UIIndex equals index.
	/// </summary>
	public ShipSlotGUIComponent GetSlotFromCompartment(ShipsDB.ShipCompartmentType compartment, int index)
	{
		List<TaggedGUIComponent> compRoom = GetGUIComponentsByID((int)ShipGUIType.Compartment);

		foreach (TaggedGUIComponent comp in compRoom)
		{
			ShipCompartmentGUIComponent compartmentGUI = (ShipCompartmentGUIComponent)comp.component;

			if (compartment == compartmentGUI.CurrentCompartment)
			{
				ShipSlotGUIComponent[] slots = compartmentGUI.GetSlots();

				for (int i = 0; i < slots.Length; ++i)
				{
					if (index == slots[i].UIIndex)
					{
						return slots[i];
					}
				}
			}
		}

		// Null when no GUI holds that compartment or the index matches no slot, for example for a
		// compartment SetupRooms could not bind.
		return null;
	}

	/// <summary>
	/// index is a position in the hired crew list, or -1 for the captain. It is turned into a crew
	/// ID, the ID is used to find the slot of that person's assignment, and that slot becomes
	/// SlotHighlight.
	/// </summary>
	public void HighlightMember(int index)
	{
		int id = -1;

		// -1 skips the lookup and stays -1, which GetAssignmentFromCrewIndex takes as the captain;
		// an index with no hired member ends the call with nothing changed.
		if (index != -1)
		{
			CrewMember member = gameDB.GetHiredMember(index);

			if (member == null)
			{
				return;
			}

			id = member.ID;
		}

		// A person without an assignment clears the highlight, because slotGui ends up null.
		CrewRoomAssignment assignment = gameDB.Ship.GetAssignmentFromCrewIndex(id);
		ShipSlotGUIComponent slotGui = assignment != null ? GetSlotFromAssignment(assignment) : null;

		SlotHighlight = slotGui;
		// The flag stops LateUpdate from dropping the new highlight before the compartments are
		// redrawn.
		SetComponentsDirty((int)ShipGUIType.Compartment);
		compartmentHighlightThisFrame = true;
	}

	/// <summary>
	/// Resolves the member the same way as HighlightMember but stores the slot as SlotClicked,
	/// which UpdateCompartment draws focused.
	/// </summary>
	public void SelectMember(int index, bool clicked)
	{
		int id = -1;

		if (index != -1)
		{
			CrewMember member = gameDB.GetHiredMember(index);

			if (member == null)
			{
				return;
			}

			id = member.ID;
		}

		CrewRoomAssignment assignment = gameDB.Ship.GetAssignmentFromCrewIndex(id);
		ShipSlotGUIComponent slotGui = assignment != null ? GetSlotFromAssignment(assignment) : null;

		SlotClicked = slotGui;

		// The blink effect plays only for a real click on an assigned person; a null slot just
		// clears the selection.
		if (slotGui != null && clicked == true)
		{
			CompartmentBlinkOne.transform.position = slotGui.transform.position;
			CompartmentBlinkOne.GetComponent<Animator>().SetTrigger(highlightHash);
		}

		SetComponentsDirty((int)ShipGUIType.Compartment);
	}

	/// <summary>
	/// Plays the single-slot blink on a compartment slot found by compartment and slot index; with
	/// no such slot only the compartment redraw is requested.
	/// </summary>
	public void DoBlinkCompartment(ShipsDB.ShipCompartmentType compartment, int index)
	{
		ShipSlotGUIComponent slotGUI = GetSlotFromCompartment(compartment, index);

		if (slotGUI != null)
		{
			CompartmentBlinkOne.transform.position = slotGUI.transform.position;
			CompartmentBlinkOne.GetComponent<Animator>().SetTrigger(highlightHash);
		}

		SetComponentsDirty((int)ShipGUIType.Compartment);
	}

	/// <summary>
	/// Plays the floating change text for a resource on each of its text objects whose parent is
	/// active. First throws when ResourceEffectTexts has no entry for the resource.
	/// </summary>
	public void OnResourceChange(ShipDB.ResourceType resource, int change)
	{
		List<GameObject> texts = ResourceEffectTexts.First(e => e.Resource == resource).Objects;
		// Only strictly positive changes use the up colours; a change of 0 uses the down colours.
		bool isRose = change > 0;

		foreach (GameObject text in texts)
		{
			// Texts whose parent panel is hidden are skipped, so only the visible panel form shows
			// the change.
			if (text.transform.parent.gameObject.activeInHierarchy)
			{
				text.SetActive(true);
				text.GetComponent<Animator>().SetTrigger(startTextHash);
				TextOutline outline = text.GetComponent<TextOutline>();
				Color textColor = isRose ? Singleton<ShipGUISingleton>.Instance.ResourceChangeUpColor : Singleton<ShipGUISingleton>.Instance.ResourceChangeDownColor;
				Color contourColor = isRose ? Singleton<ShipGUISingleton>.Instance.ResourceChangeUpContourColor : Singleton<ShipGUISingleton>.Instance.ResourceChangeDownContourColor;
				outline.Change(Utils.GetSignedNumber(change), textColor, contourColor);
			}
		}
	}

	/// <summary>
	/// Shows current health, then the net daily hull change as a share of maximum health.
	/// </summary>
	private string GetHullTooltip()
	{
		int maxhealth = Singleton<DBUtils>.Instance.GetShipMaxHealth();

		tooltip.Length = 0;
		tooltip.AppendLine(GetFilledTooltip(tp_HULL_02, new string[] { Mathf.RoundToInt(gameDB.Ship.Health).ToString() }));
		tooltip.AppendLine("----");

		// Net change = repair per day minus fixed hull damage per day. With repair 1, damage 3 and
		// max health 100, delta is -2 and deltaPerc -0.02, so the HULL_00 line is used.
		float delta = Singleton<DBUtils>.Instance.GetShipRepairedPerDay() - gameStaticDB.Ships.ShipHullDamagePerDay;
		float deltaPerc = delta / maxhealth;

		// Zero net change also counts as the non-gaining case and uses HULL_00.
		if (delta <= 0)
		{
			tooltip.Append(GetFilledTooltip(tp_HULL_00, new string[] { deltaPerc.ToStringSignedDecPerc() }));
		}
		else
		{
			tooltip.Append(GetFilledTooltip(tp_HULL_01, new string[] { deltaPerc.ToStringSignedDecPerc() }));
		}

		return tooltip.ToString();
	}

	/// <summary>
	/// Lists barrels used and cargo space, then the base cargo of the ship type, the quality
	/// modifier, the hold upgrade bonus if non-zero, and the pending delivery amount if any.
	/// </summary>
	private string GetCargoTooltip()
	{
		ShipTypeDB info = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
		ShipQualityDB qualityInfo = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
		float baseCargo = info.Cargo;

		tooltip.Length = 0;
		tooltip.AppendLine(GetFilledTooltip(tp_CARGO_05, new string[] { gameDB.Ship.GetResourceBarrels().ToString() }));
		tooltip.AppendLine(GetFilledTooltip(tp_CARGO_06, new string[] { Singleton<DBUtils>.Instance.GetShipCargoSpace().ToString() }));
		tooltip.AppendLine("----");
		tooltip.AppendLine(GetFilledTooltip(tp_CARGO_00, new string[] { info.Name.ToBold(), baseCargo.ToString() }));

		float qualityMod = qualityInfo.CargoModifier;

		tooltip.AppendLine(GetFilledTooltip(tp_CARGO_01, new string[] { qualityInfo.Name.ToBold(), qualityMod.ToStringSignedPerc() }));

		// The upgrade parameter is converted to float and shown only when non-zero.
		float holdsBonus = Convert.ToSingle(Singleton<DBUtils>.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Hold));

		if (holdsBonus != 0)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_CARGO_02, new string[] { holdsBonus.ToStringSignedPerc() }));
		}

		// The delivery amount is rounded to a whole number for display.
		if(gameDB.Ship.Delivery > 0f)
		{
			//total items needed for delivery
			tooltip.Append(GetFilledTooltip(tp_CARGO_04, new string[] { Mathf.RoundToInt(gameDB.Ship.Delivery).ToString() }));
		}

		return tooltip.TrimEnd().ToString();
	}

	/// <summary>
	/// Binds unlocked compartments to compartment GUIs. Compartments already on a GUI are collected
	/// first and removed from the unlocked list, so a compartment is never bound twice and existing
	/// bindings stay as they are.
	/// </summary>
	private void SetupRooms()
	{
		List<TaggedGUIComponent> compRoom = GetGUIComponentsByID((int)ShipGUIType.Compartment);
		List<ShipsDB.ShipCompartmentType> compartmentsAssigned = new List<ShipsDB.ShipCompartmentType>();

		foreach (TaggedGUIComponent comp in compRoom)
		{
			ShipCompartmentGUIComponent compartmentGUI = (ShipCompartmentGUIComponent)comp.component;

			// Unbound GUIs are skipped here; they are filled by the loop below.
			if (compartmentGUI.CurrentCompartment != ShipsDB.ShipCompartmentType.NoCompartment)
			{
				compartmentsAssigned.Add(compartmentGUI.CurrentCompartment);
			}
		}

		List<ShipsDB.ShipCompartmentType> availableCompartments = Singleton<DBUtils>.Instance.GetUnlockedCompartments();

		// RemoveAll modifies the list returned by GetUnlockedCompartments in place.
		availableCompartments.RemoveAll(c =>
		{
			return compartmentsAssigned.Contains(c);
		});

		// Each new compartment is bound to the first free compartment GUI that allows it, so a GUI
		// that already holds a compartment keeps it.
		foreach (ShipsDB.ShipCompartmentType compartment in availableCompartments)
		{
			foreach (TaggedGUIComponent comp in compRoom)
			{
				ShipCompartmentGUIComponent compartmentGUI = (ShipCompartmentGUIComponent)comp.component;

				if (compartmentGUI.CurrentCompartment == ShipsDB.ShipCompartmentType.NoCompartment && compartmentGUI.CompartmentsAllowed.Contains(compartment))
				{
					compartmentGUI.CurrentCompartment = compartment;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the ship picture only when there is none yet or the stored ship type no longer
	/// matches the one shown, so repeated calls for the same ship do nothing.
	/// </summary>
	private void UpdateShip()
	{
		ShipGUIComponent oldShipGui = ShipUI.GetAllComponentsInChildren<ShipGUIComponent>().FirstOrDefault();

		// The prefab is taken from ShipPrefabs by the ship type's integer value, so that array
		// must follow the ship type enum order.
		if (oldShipGui == null || gameDB.Ship.Ship != oldShipGui.ShipType)
		{
			Transform shipPrefab = Singleton<ShipGUISingleton>.Instance.ShipPrefabs[(int)gameDB.Ship.Ship];

			if (oldShipGui != null)
			{
				Destroy(oldShipGui.gameObject);
			}

			Transform newShipAsset = (Transform)Instantiate(shipPrefab);

			// The new ship becomes a child of ShipUI, where this method and the compartment
			// lookups look for it.
			newShipAsset.parent = ShipUI.transform;

			// Every GUIComponent under this manager, including those of the new prefab, gets this
			// manager as its Manager, so the new ship's slots and compartments send their events
			// here.
			GUIComponent[] guiComps = gameObject.GetAllComponentsInChildren<GUIComponent>();

			foreach (GUIComponent comp in guiComps)
			{
				comp.Manager = this;
			}

			// Zero local position after parenting puts the ship at ShipUI's origin.
			newShipAsset.localPosition = Vector3.zero;
			newShipAsset.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fills the slot's compartment tooltip component from static compartment data and the current
	/// assignment; slots without such a component are left alone.
	/// </summary>
	private void UpdateSlotTooltip(ShipSlotGUIComponent guiComp)
	{
		TooltipShipCompartmentComponent tooltipComp = guiComp.GetComponent<TooltipShipCompartmentComponent>();

		// Returning early keeps slots without a compartment tooltip from reaching the data lookups
		// below.
		if(tooltipComp == null)
		{
			return;
		}

		ShipCompartmentDB compartmentInfo = gameStaticDB.Ships.GetCompartment(guiComp.GetCompartment());
		ShipsDB.ShipUpgradeType upgradeType = compartmentInfo.Upgrade;
		tooltipComp.CompartmentName = compartmentInfo.Name;
		tooltipComp.CompartmentIcon = Singleton<ShipGUISingleton>.Instance.SelectedCompartmentSprite[(int)compartmentInfo.Compartment];
		tooltipComp.UpgradeLevel = gameDB.Ship.UpgradeLevels[(int)upgradeType];

		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.GetCompartment(), guiComp.UIIndex);

		// For compartments whose bonus only counts when manned, an empty slot shows the no-bonus
		// text instead of the total effect.
		if(roomAssignment == null && compartmentInfo.BonusOnlyManned)
		{
			tooltipComp.TotalEffect = Singleton<ShipGUISingleton>.Instance.NoBonusAvailableText;
		}
		else
		{
			tooltipComp.TotalEffect = string.Format(compartmentInfo.TotalEffect.ToBold(), Singleton<DBUtils>.Instance.GetCompartmentTotalEffectTextParams(compartmentInfo.Compartment));
		}

		tooltipComp.BaseSlotBonusBack = Singleton<ShipGUISingleton>.Instance.LongActiveTooltipBox;
		tooltipComp.BaseSlotBonusEffect = compartmentInfo.BaseSlotBonus.ToBold();

		// An empty slot shows default name, no level and no class icon, plus an inactive
		// crew-bonus box.
		if (roomAssignment == null)
		{
			tooltipComp.MemberLevelBack = null;
			tooltipComp.MemberLevel = string.Empty;
			tooltipComp.MemberClassIcon = Singleton<ShipGUISingleton>.Instance.NoMemberClass;
			tooltipComp.MemberHealthRatio = 0f;
			tooltipComp.MemberName = Singleton<ShipGUISingleton>.Instance.DefaultTooltipText;
			tooltipComp.AssignedCrewBonusBack = Singleton<ShipGUISingleton>.Instance.ShortInactiveTooltipBox;
			tooltipComp.AssignedCrewBonusEffect = (compartmentInfo.AssignedCrewBonus != string.Empty) ? compartmentInfo.AssignedCrewBonus : Singleton<ShipGUISingleton>.Instance.NoBonusAvailableText;
		}
		else
		{
			// CrewIndex -1 is the captain; any other value is a crew member ID resolved through
			// gameDB.Crew.
			if (roomAssignment.CrewIndex == -1)
			{
				//captain
				tooltipComp.MemberLevelBack = Singleton<ShipGUISingleton>.Instance.MemberLevelBack;
				tooltipComp.MemberLevel = Singleton<DBUtils>.Instance.GetCaptainLevel().ToString();
				tooltipComp.MemberClassIcon = gameStaticDB.CaptainInfo.Icons[(int)CrewDB.ClassIconSizes.Medium];
				// Health ratio = current HP / maximum HP, for example 30 / 40 = 0.75.
				tooltipComp.MemberHealthRatio = gameDB.Captain.HP / Singleton<DBUtils>.Instance.GetCaptainMaxHealth();
				tooltipComp.MemberName = gameDB.Captain.Name;
			}
			else
			{
				//crew member
				CrewMember member = gameDB.Crew.GetCrewMemberFromID(roomAssignment.CrewIndex);
				CrewClassDB classInfo = gameStaticDB.GetClassFromType(member.Class);

				tooltipComp.MemberLevelBack = Singleton<ShipGUISingleton>.Instance.MemberLevelBack;
				tooltipComp.MemberLevel = Singleton<DBUtils>.Instance.GetCrewMemberLevel(member).ToString();
				tooltipComp.MemberClassIcon = classInfo.Icons[(int)CrewDB.ClassIconSizes.Medium];
				tooltipComp.MemberHealthRatio = member.HP / Singleton<DBUtils>.Instance.GetMemberMaxHealth(member);
				tooltipComp.MemberName = member.Name;
			}

			// The assigned-crew bonus box is active only when the compartment defines that bonus.
			tooltipComp.AssignedCrewBonusBack = (compartmentInfo.AssignedCrewBonus != string.Empty) ? Singleton<ShipGUISingleton>.Instance.ShortActiveTooltipBox : Singleton<ShipGUISingleton>.Instance.ShortInactiveTooltipBox;
			tooltipComp.AssignedCrewBonusEffect = (compartmentInfo.AssignedCrewBonus != string.Empty) ? compartmentInfo.AssignedCrewBonus.ToBold() : Singleton<ShipGUISingleton>.Instance.NoBonusAvailableText;
		}

		// The other-crew bonus is bold with an active box when DBUtils reports it active; an empty
		// bonus text shows the no-bonus text instead.
		tooltipComp.OtherCrewBonusBack = Singleton<DBUtils>.Instance.IsCompartmentOtherCrewBonusActive(compartmentInfo.Compartment) ? Singleton<ShipGUISingleton>.Instance.LongActiveTooltipBox : Singleton<ShipGUISingleton>.Instance.LongInactiveTooltipBox;
		string otherCrewBonusEffect = Singleton<DBUtils>.Instance.IsCompartmentOtherCrewBonusActive(compartmentInfo.Compartment) ? compartmentInfo.OtherCrewBonus.ToBold() : compartmentInfo.OtherCrewBonus;
		tooltipComp.OtherCrewBonusEffect = (compartmentInfo.OtherCrewBonus != string.Empty) ? otherCrewBonusEffect : Singleton<ShipGUISingleton>.Instance.NoBonusAvailableText;

		// Only a research whose upgrade type is this compartment's upgrade counts; the first
		// matching entry is shown.
		ResearchingUpgrade curResearch = gameDB.Ship.CurrentResearches.FirstOrDefault(r => r.Upgrade == upgradeType);

		if(curResearch != null)
		{
			tooltipComp.UpgradeInfoBackground = Singleton<ShipGUISingleton>.Instance.UpgradingBox;

			string cityName = gameStaticDB.Cities.First(c => c.City == curResearch.City).Name;
			TimeStamp researchEnd = Singleton<DBUtils>.Instance.GetResearchEndDate(upgradeType, curResearch.City);
			// Remaining time = research end minus current game time, both turned into DateTime.
			TimeSpan dif = researchEnd.GetDateTime().Subtract(gameDB.CurrentTime.GetDateTime());

			// TimeSpan.Days keeps whole days only, so 2 days 20 hours shows as 2.
			tooltipComp.UpgradeInfo = string.Format(Singleton<ShipGUISingleton>.Instance.UpgradingInCity.ToBold(), cityName, dif.Days.ToString());
		}
		else
		{
			tooltipComp.UpgradeInfoBackground = Singleton<ShipGUISingleton>.Instance.NoUpgradingBox;
			tooltipComp.UpgradeInfo = Singleton<ShipGUISingleton>.Instance.NoUpgradesInProgress;
		}
	}
	
	/// <summary>
	/// Redraws every slot of one compartment GUI: background sprite, occupant sprite, level and
	/// blink state, then the slot tooltip.
	/// </summary>
	private void UpdateCompartment(ShipCompartmentGUIComponent guiComp)
	{
		ShipSlotGUIComponent[] slots = guiComp.GetSlots();

		// A GUI without a bound compartment hides all its slots.
		if (guiComp.CurrentCompartment == ShipsDB.ShipCompartmentType.NoCompartment)
		{
			for (int i = 0; i < slots.Length; ++i)
			{
				slots[i].gameObject.SetActive(false);
			}
		}
		else
		{
			for (int i = 0; i < slots.Length; ++i)
			{
				slots[i].gameObject.SetActive(true);

				//check if this slot is focused
				bool focused = SlotDraggedOver == slots[i] || SlotClicked == slots[i];
				bool highlighted = SlotHighlight == slots[i];

				CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.CurrentCompartment, slots[i].UIIndex);

				// A highlighted slot never blinks; otherwise it blinks if its compartment is
				// BlinkCompartment or its occupant's ID equals BlinkCrew.
				bool blink = !highlighted && (guiComp.CurrentCompartment == BlinkCompartment || (roomAssignment != null && roomAssignment.CrewIndex == BlinkCrew));

				// Empty slots use the selected background only when focused and get level -1;
				// occupied slots also use it when highlighted. The sprite arrays are indexed by
				// the compartment's integer value.
				if (roomAssignment == null)
				{
					slots[i].Change(focused ? Singleton<ShipGUISingleton>.Instance.SelectedCompartmentSprite[(int)guiComp.CurrentCompartment] : Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)guiComp.CurrentCompartment], null, -1, blink);

				}
				else if (roomAssignment.CrewIndex == -1)
				{
					slots[i].Change(focused || highlighted ? Singleton<ShipGUISingleton>.Instance.SelectedCompartmentSprite[(int)guiComp.CurrentCompartment] : Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)guiComp.CurrentCompartment], Singleton<ShipGUISingleton>.Instance.CaptainInSlotSprite, Singleton<DBUtils>.Instance.GetCaptainLevel(), blink);
				}
				else
				{
					CrewMember member = gameDB.Crew.GetCrewMemberFromID(roomAssignment.CrewIndex);
					slots[i].Change(focused || highlighted ? Singleton<ShipGUISingleton>.Instance.SelectedCompartmentSprite[(int)guiComp.CurrentCompartment] : Singleton<ShipGUISingleton>.Instance.UnselectedCompartmentSprite[(int)guiComp.CurrentCompartment], Singleton<ShipGUISingleton>.Instance.MemberInSlotClassSprites[(int)member.Class], Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), blink);
				}

				//update tooltip
				UpdateSlotTooltip(slots[i]);
			}
		}

		// Cleared after a redraw so LateUpdate can drop a highlight that no later HighlightMember
		// call renews.
		compartmentHighlightThisFrame = false;
	}

	/// <summary>
	/// Builds the display name as quality name, a space, then ship type name.
	/// </summary>
	private void UpdateShipType(ShipTextGUIComponent guiComp)
	{
		ShipTypeDB shipInfo = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
		ShipQualityDB qualityInfo = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

		StringBuilder shipName = new StringBuilder(50);

		shipName.Append(qualityInfo.Quality).Append(" ").Append(shipInfo.Name);

		guiComp.Change(shipName.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
	}

	/// <summary>
	/// Shows the current speed with one decimal, then builds a tooltip from the ship type's base
	/// speed and every non-zero speed modifier.
	/// </summary>
	private void UpdateSpeed(ShipTextGUIComponent guiComp)
	{
		float curSpeed = Singleton<DBUtils>.Instance.GetShipSpeed();
		guiComp.Change(curSpeed.ToString("#0.0"), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
		ShipTypeDB shipInfo = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
		ShipQualityDB shipQualityInfo = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);

		tooltip.Length = 0;

		// A stopped ship gets only the SPEED_06 text and none of the breakdown.
		if (curSpeed == 0f)
		{
			tooltip.Append(GetTooltip(tp_SPEED_06));
			guiComp.SetTooltipText(tooltip.ToString());

			return;
		}

		tooltip.AppendLine(GetFilledTooltip(tp_SPEED_08, new string[] { curSpeed.ToString("#0.0") }));
		tooltip.AppendLine("----");
		tooltip.AppendLine(GetFilledTooltip(tp_SPEED_00, new string[] { shipInfo.Name.ToBold(), shipInfo.BaseSpeed.ToString() }));
		tooltip.AppendLine(GetFilledTooltip(tp_SPEED_01, new string[] { shipQualityInfo.Name.ToBold(), Utils.GetSignedNumber(shipQualityInfo.SpeedModifier) }));

		// Modifiers, upgrade, quarterdeck crew and skill lines are added only when non-zero; the
		// wind line is always added last.
		float speedMods = modifiersManager.GetSpeedModifier();

		if (speedMods != 0f)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_SPEED_02, new string[] { speedMods.ToStringSignedPerc() }));
		}

		float quarterUpgradeMod = Convert.ToSingle(Singleton<DBUtils>.Instance.GetUpgradeParameter(ShipsDB.ShipUpgradeType.Quarterdeck));

		if (quarterUpgradeMod != 0f)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_SPEED_03, new string[] { quarterUpgradeMod.ToStringSignedPerc() }));
		}

		// Quarterdeck bonus = configured bonus per level times the highest working skill level in
		// the quarterdeck, for example 0.05 × 3 = 0.15.
		float quarterLevelMod = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Quarterdeck);
		float quarterSpeedBonus = gameStaticDB.Ships.QuarterdeckSpeedBonus * quarterLevelMod;

		if (quarterSpeedBonus != 0f)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_SPEED_04, new string[] { quarterSpeedBonus.ToStringSignedPerc() }));
		}
		
		float quarterSkillMod = 0f;

		if (Singleton<DBUtils>.Instance.IsSkillActive(SkillsDB.SkillLevelType.WindsRider))
		{
			quarterSkillMod = gameStaticDB.Skills.WindsRiderNavigationSpeedBonus;
		}

		if (quarterSkillMod != 0f)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_SPEED_05, new string[] { quarterSkillMod.ToStringSignedPerc() }));
		}

		// The wind line is appended without a line break because it is the last line.
		float windsMod = WindManager.GetSpeedModifier();

		tooltip.Append(GetFilledTooltip(tp_SPEED_07, new string[] { windsMod.ToStringSignedPerc() }));

		guiComp.SetTooltipText(tooltip.ToString());
	}

	/// <summary>
	/// Hull percentage = health / max health, rounded: 45.6 / 60 = 0.76, shown as "76%".
	/// </summary>
	private void UpdateHull(ShipTextGUIComponent guiComp)
	{
		int maxhealth = Singleton<DBUtils>.Instance.GetShipMaxHealth();
		float curHealth = gameDB.Ship.Health;
		float percHealth = curHealth / maxhealth;

		int intHealthPerc = Mathf.RoundToInt(percHealth * 100);

		float hullDamage = gameStaticDB.Ships.ShipHullDamagePerDay;
		float repaired = Singleton<DBUtils>.Instance.GetShipRepairedPerDay();
		// Shown in the alarm colour when daily hull damage exceeds daily repair.
		Color changeColor = hullDamage > repaired ? Singleton<ShipGUISingleton>.Instance.AlarmedTextColor : Singleton<ShipGUISingleton>.Instance.DefaultTextColor;

		StringBuilder healthPerc = new StringBuilder(10);

		healthPerc.Append(intHealthPerc).Append("%");
		guiComp.Change(healthPerc.ToString(), changeColor);

		guiComp.SetTooltipText(GetHullTooltip());
	}

	/// <summary>
	/// Shows the rounded crew morale, and a tooltip with the overall value followed by one line per
	/// hired member with that member's rounded morale.
	/// </summary>
	private void UpdateMorale(ShipTextGUIComponent guiComp)
	{
		float curMorale = Singleton<DBUtils>.Instance.GetCrewMorale();
		int morale = Mathf.RoundToInt(curMorale);
		guiComp.Change(morale.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);

		tooltip.Length = 0;
		tooltip.AppendLine(GetFilledTooltip(tp_CREWMORALE_01, new string[] { morale.ToString() }));
		tooltip.AppendLine("----");

		CrewMember[] crew = gameDB.GetHiredCrewMembers();

		foreach (CrewMember member in crew)
		{
			tooltip.AppendLine(GetFilledTooltip(tp_CREWMORALE_00, new string[] { member.Name.ToBold(), Mathf.RoundToInt(Singleton<DBUtils>.Instance.GetMemberMorale(member)).ToString() }));
		}

		guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
	}

	/// <summary>
	/// Shows hired crew against the ship class's crew limit, for example "7/12".
	/// </summary>
	private void UpdateCrew(ShipTextGUIComponent guiComp)
	{
		int hired = gameDB.HiredCrew.Count;
		ShipClassDB shipClassInfo = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);
		int max = shipClassInfo.MaxCrew;

		StringBuilder result = new StringBuilder(10);

		result.Append(hired).Append("/").Append(max);
		guiComp.Change(result.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
		string tooltipText = GetFilledTooltip(tp_CREW_00, new[] { shipClassInfo.Name.ToBold(), max.ToString() });
		guiComp.SetTooltipText(tooltipText);
	}

	private void UpdateShipName(ShipTextGUIComponent guiComp)
	{
		guiComp.Change(gameDB.Ship.Name, Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
	}

	/// <summary>
	/// Shows the delivery amount rounded to a whole number; the tooltip gives it with one decimal
	/// plus the Delivery resource's description.
	/// </summary>
	private void UpdateDeliveryCargo(ShipTextGUIComponent guiComp)
	{
		int amount = Mathf.RoundToInt(gameDB.Ship.Delivery);
		guiComp.Change(amount.ToString(), Singleton<ShipGUISingleton>.Instance.CargoDefaultTextColor);

		tooltip.Length = 0;
		ShipDB.ResourceType resType = ShipDB.ResourceType.Delivery;

		tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_00, new[] { gameDB.Ship.Delivery.ToString("#0.0"), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold() }));//total items

		var resourceInfo = gameStaticDB.Resources.Resources.First(r => r.ResourceType == resType);

		tooltip.Append(GetFilledTooltip(tp_RESOURCES_01, new[] { resourceInfo.Description }));

		guiComp.SetTooltipText(tooltip.ToString());
	}
	
	/// <summary>
	/// Shows one resource's stock rounded up, in the alarm colour when a vital resource will not
	/// last to the target, with a tooltip on consumption and days left.
	/// </summary>
	private void UpdateCargo(ShipTextGUIComponent guiComp)
	{
		// UIIndex modulo 6 picks the resource, so indexes 2 and 8 both show resource 2.
		ShipDB.ResourceType resType = (ShipDB.ResourceType)(guiComp.UIIndex % 6);
		
		float numLeft = gameDB.Ship.GetResource(resType);
		// Rounded up, so 0.3 units still show as 1.
		int left = Mathf.CeilToInt(gameDB.Ship.GetResource(resType));
		float daysLeft = Singleton<DBUtils>.Instance.GetCurrentDaysLeftToTarget();
		float consumed = Singleton<DBUtils>.Instance.GetResourceConsumedPerDay(resType, true);

		// Non-vital resources are always safe. Vital ones need daily use times days to target to
		// fit the stock: 2 per day over 10 days needs 20, so 15 in stock is unsafe.
		bool isSafe = !ShipDB.IsVitalResource(resType) || (consumed * daysLeft) <= numLeft;
		Color textColor = isSafe ? Singleton<ShipGUISingleton>.Instance.CargoDefaultTextColor : Singleton<ShipGUISingleton>.Instance.AlarmedTextColor;
		guiComp.Change(left.ToString(), textColor);

		tooltip.Length = 0;
		float numt = gameDB.Ship.GetResource(resType);

		tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_00, new[] { numt.ToString("#0.0"), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold() }));
		var resourceInfo = gameStaticDB.Resources.Resources.First(r => r.ResourceType == resType);
		tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_01, new[] { resourceInfo.Description }));

		// A resource with zero consumption gets only the amount and description lines.
		if (consumed != 0)
		{
			tooltip.AppendLine("----");
			tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_02, new[] { EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold(), consumed.ToString("#0.0") }));

			// Nothing left after rounding up gives the RESOURCES_05 line instead of a day count.
			if (left == 0f)
			{
				tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_05, new[] { EnumUtil<ShipDB.ResourceType>.ToString(resType) }));
			}
			else
			{
				// Days left = stock / daily use + 1, truncated: 15 / 2 = 7.5 gives 8.
				int days = (int)((numLeft / consumed) + 1f - Mathf.Epsilon);

				// Fewer than 8 days shows the resource name in red as well as bold.
				if (days < 8)
				{
					tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_03, new string[] { days.ToString(), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold().ToRed() }));
				}
				else
				{
					tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_03, new string[] { days.ToString(), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold() }));
				}
			}

			// The unsafe warning line is added after the day count.
			if(!isSafe)
			{
				tooltip.AppendLine(GetFilledTooltip(tp_RESOURCES_04, new[] { EnumUtil<ShipDB.ResourceType>.ToString(resType) }));
			}
		}

		guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
	}

	/// <summary>
	/// Shows barrels used against cargo space, for example "40/60", with the full cargo tooltip.
	/// </summary>
	private void UpdateCargoLeft(ShipTextGUIComponent guiComp)
	{
		int left = gameDB.Ship.GetResourceBarrels();
		int capacity = Singleton<DBUtils>.Instance.GetShipCargoSpace();

		StringBuilder result = new StringBuilder(10);

		result.Append(left).Append("/").Append(capacity);
		guiComp.Change(result.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);

		guiComp.SetTooltipText(GetCargoTooltip());
	}
	
	private void UpdateTabSprite(ShipSpriteGUIComponent guiComp)
	{
	}

	/// <summary>
	/// Picks one of four hourglass sprites from the hover state and the GUIConfig hourglass flag;
	/// the tooltip names the current state and the action a click would take.
	/// </summary>
	private void UpdateHourglassButton(ShipSpriteGUIComponent guiComp)
	{
		if (gameDB.GUIConfig.ShipHourglassActive)
		{
			guiComp.Change(hourglassHovered ? Singleton<CaptainGUISingleton>.Instance.HourglassActiveSelected : Singleton<CaptainGUISingleton>.Instance.HourglassActiveUnselected);
		}
		else
		{
			guiComp.Change(hourglassHovered ? Singleton<CaptainGUISingleton>.Instance.HourglassInactiveSelected : Singleton<CaptainGUISingleton>.Instance.HourglassInactiveUnselected);
		}

		tooltip.Length = 0;
		// The second argument uses the inverted flag so the tooltip offers the opposite of the
		// current state.
		tooltip.Append(GetFilledTooltip(tp_HOURGLASS_00, new string[] { Utils.GetEnabledDisabledString(gameDB.GUIConfig.ShipHourglassActive), Utils.GetEnableDisableString(!gameDB.GUIConfig.ShipHourglassActive) }));
		tooltip.Append("\n");
		tooltip.Append("----\n");
		tooltip.Append(GetTooltip(tp_HOURGLASS_01));

		guiComp.SetTooltipText(tooltip.ToString());
	}

	/// <summary>
	/// The close sprite follows closeHovered; the tooltip text is fixed.
	/// </summary>
	private void UpdateCloseButton(ShipSpriteGUIComponent guiComp)
	{
		guiComp.Change(closeHovered ? Singleton<CaptainGUISingleton>.Instance.CloseActive : Singleton<CaptainGUISingleton>.Instance.CloseInactive);
		guiComp.SetTooltipText(GetTooltip(tp_CLOSE_00));
	}

	/// <summary>
	/// When the simulation manager refuses tutorial popups the disabled sprite and HELP_01 text are
	/// used whatever the hover state.
	/// </summary>
	private void UpdateHelpButton(ShipSpriteGUIComponent guiComp)
	{
		if(!simEventManager.CanShowTutorialPopup())
		{
			guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
		}
		else
		{
			guiComp.Change(helpHovered ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
			guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
		}
	}

	/// <summary>
	/// Icon for resource UIIndex modulo 6, in its rationed or normal form.
	/// </summary>
	private void UpdateCargoIcon(ShipSpriteGUIComponent guiComp)
	{
		guiComp.Change(Singleton<ResourcesGUISingleton>.Instance.GetIcon((ShipDB.ResourceType)(guiComp.UIIndex % 6), gameDB.Ship.IsResourceRationed((ShipDB.ResourceType)(guiComp.UIIndex % 6))));
	}

	/// <summary>
	/// Draws a rationing toggle: selected or unselected form from the hover, rationed or not from
	/// the ship data, and a tooltip with the consumption bonus and morale effect of rationing.
	/// </summary>
	private void UpdateRationingButton(ShipSpriteGUIComponent guiComp)
	{
		// Unlike the cargo texts and icons, the UIIndex is cast to the resource type directly,
		// without modulo 6.
		ShipDB.ResourceType resType = (ShipDB.ResourceType)guiComp.UIIndex;
		bool rationed = gameDB.Ship.IsResourceRationed(resType);

		// The selected form is used only for the button the pointer is on.
		if (rationingSelected == guiComp.UIIndex)
		{
			guiComp.Change(rationed ? Singleton<ShipGUISingleton>.Instance.RationedSelectedIcon : Singleton<ShipGUISingleton>.Instance.NotRationedSelectedIcon);
		}
		else
		{
			guiComp.Change(rationed ? Singleton<ShipGUISingleton>.Instance.RationedUnselectedIcon : Singleton<ShipGUISingleton>.Instance.NotRationedUnselectedIcon);
		}
		
		tooltip.Length = 0;
		tooltip.AppendLine(GetFilledTooltip(tp_RATIONING_00, new[] { EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold(), Utils.GetEnabledDisabledString(rationed).ToBold(), Utils.GetEnableDisableString(!rationed) }));
		tooltip.AppendLine("----");
		tooltip.AppendLine(GetTooltip(tp_RATIONING_03));
		tooltip.AppendLine(GetFilledTooltip(tp_RATIONING_01, new[] { gameStaticDB.Ships.RationingConsumptionBonus.ToStringSignedPerc(), EnumUtil<ShipDB.ResourceType>.ToString(resType).ToBold() }));
		tooltip.AppendLine(GetFilledTooltip(tp_RATIONING_02, new[] { gameStaticDB.CrewInfo.GetMoraleRationingBonus(resType).ToString() }));

		guiComp.SetTooltipText(tooltip.TrimEnd().ToString());
	}

	/// <summary>
	/// Shows only the barrels used; the tooltip is the same cargo tooltip as CargoLeft.
	/// </summary>
	private void UpdateCargoCurrent(ShipTextGUIComponent guiComp)
	{
		int curAmount = gameDB.Ship.GetResourceBarrels();
		guiComp.Change(curAmount.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
		guiComp.SetTooltipText(GetCargoTooltip());
	}

	/// <summary>
	/// Shows only the cargo space, without a tooltip.
	/// </summary>
	private void UpdateCargoTotal(ShipTextGUIComponent guiComp)
	{
		int maxAmount = Singleton<DBUtils>.Instance.GetShipCargoSpace();
		guiComp.Change(maxAmount.ToString(), Singleton<ShipGUISingleton>.Instance.DefaultTextColor);
	}

	/// <summary>
	/// Same percentage, colour and tooltip as UpdateHull, for the compact panel's hull text.
	/// </summary>
	private void UpdateHullCompact(ShipTextGUIComponent guiComp)
	{
		int maxhealth = Singleton<DBUtils>.Instance.GetShipMaxHealth();
		float curHealth = gameDB.Ship.Health;
		float percHealth = curHealth / maxhealth;

		int intHealthPerc = Mathf.RoundToInt(percHealth * 100);

		float hullDamage = gameStaticDB.Ships.ShipHullDamagePerDay;
		float repaired = Singleton<DBUtils>.Instance.GetShipRepairedPerDay();
		Color changeColor = hullDamage > repaired ? Singleton<ShipGUISingleton>.Instance.AlarmedTextColor : Singleton<ShipGUISingleton>.Instance.DefaultTextColor;

		StringBuilder healthPerc = new StringBuilder(10);

		healthPerc.Append(intHealthPerc).Append("%");
		guiComp.Change(healthPerc.ToString(), changeColor);

		guiComp.SetTooltipText(GetHullTooltip());
	}

	/// <summary>
	/// Expand sprite follows expandHovered; the tooltip text is fixed.
	/// </summary>
	private void UpdateExpandButton(ShipSpriteGUIComponent guiComp)
	{
		guiComp.Change(expandHovered ? Singleton<SkillsGUISingleton>.Instance.HighlightedUnlockButton : Singleton<SkillsGUISingleton>.Instance.IdleUnlockButton);
		guiComp.SetTooltipText(GetTooltip(tp_EXPAND_00));
	}

	/// <summary>
	/// Only the text colour changes with the hover; the text stays the same.
	/// </summary>
	private void UpdateExpandText(ShipTextGUIComponent guiComp)
	{
		guiComp.ChangeColor(expandHovered ? Singleton<SkillsGUISingleton>.Instance.ActiveUnlockButtonTextColor : Singleton<SkillsGUISingleton>.Instance.InactiveUnlockButtonTextColor);
	}

	/// <summary>
	/// Shown only while BlinkExpand is set and the button is not hovered, so hovering hides the
	/// overlay.
	/// </summary>
	private void UpdateExpandOverlay(ShipSpriteGUIComponent guiComp)
	{
		guiComp.gameObject.SetActive((BlinkExpand && expandHovered == false));
	}

	/// <summary>
	/// Shows the ship type's icon, and a tooltip with ship name, type, class and quality. Unless
	/// the ship is already Superior, it adds the average compartment level and the minimum level
	/// the next quality needs.
	/// </summary>
	private void UpdateShipIcon(ShipSpriteGUIComponent guiComp)
	{
		guiComp.Change(Singleton<ShipGUISingleton>.Instance.ShipIcons[(int)gameDB.Ship.Ship]);
		
		tooltip.Length = 0;
		tooltip.Append(GetFilledTooltip(tp_SHIP_00, new string[] { gameDB.Ship.Name.ToBold() }));
		tooltip.Append("\n");
		ShipClassDB shipClassInfo = gameStaticDB.Ships.GetShipClassFromType(gameDB.Ship.Ship);
		ShipTypeDB shipInfo = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
		ShipQualityDB shipQualityInfo = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
		tooltip.Append(GetFilledTooltip(tp_SHIP_01, new string[] { shipInfo.Name.ToBold() }));
		tooltip.Append("\n");
		tooltip.Append(GetFilledTooltip(tp_SHIP_03, new string[] { shipClassInfo.Name.ToBold() }));
		tooltip.Append("\n");
		tooltip.Append(GetFilledTooltip(tp_SHIP_02, new string[] { shipQualityInfo.Name.ToBold() }));

		if (gameDB.Ship.ShipQuality != ShipsDB.ShipQualityType.Superior)
		{
			// The next quality is the enum value one above the current one.
			ShipsDB.ShipQualityType nextQuality = (ShipsDB.ShipQualityType)((int)(gameDB.Ship.ShipQuality) + 1);
			ShipQualityDB nextShipQualityInfo = gameStaticDB.Ships.GetShipQuality(nextQuality);
			float average = Singleton<DBUtils>.Instance.GetCompartmentsAverageLevelFromType(gameDB.Ship.Ship);
			tooltip.Append("\n----\n");
			tooltip.Append(GetFilledTooltip(tp_SHIP_04, new string[] { average.ToString("#0.0").ToBold(), nextShipQualityInfo.Name.ToBold(), nextShipQualityInfo.MinCompartmentLevel.ToString().ToBold() }));
		}

		guiComp.SetTooltipText(tooltip.ToString());
	}
	
	/// <summary>
	/// Quality icon indexed by the quality's integer value.
	/// </summary>
	private void UpdateShipQualityIcon(ShipSpriteGUIComponent guiComp)
	{
		guiComp.Change(Singleton<ShipwrightGUISingleton>.Instance.ShipQualityIcons[(int)gameDB.Ship.ShipQuality]);
	}

	/// <summary>
	/// Down arrow when daily damage exceeds repair, up arrow when repair exceeds damage, even
	/// marker when they are equal.
	/// </summary>
	private void UpdateHullChangeIcon(ShipSpriteGUIComponent guiComp)
	{
		float hullDamage = gameStaticDB.Ships.ShipHullDamagePerDay;
		float repaired = Singleton<DBUtils>.Instance.GetShipRepairedPerDay();
		

		if (hullDamage > repaired)
		{
			guiComp.Change(Singleton<CrewGUISingleton>.Instance.ValueBonusDown);
		}
		else if (hullDamage < repaired)
		{
			guiComp.Change(Singleton<CrewGUISingleton>.Instance.ValueBonusUp);
		}
		else
		{
			guiComp.Change(Singleton<CrewGUISingleton>.Instance.ValueBonusEven);
		}
	}

	/// <summary>
	/// Shows the active status at position UIIndex modulo 6 in the current status list, with its
	/// tooltip.
	/// </summary>
	private void UpdateStatusIcon(ShipSpriteGUIComponent guiComp)
	{
		var statusList = GetStatusElements();
		int idx = guiComp.UIIndex % 6;

		// Icons past the number of active statuses are blanked: no sprite, empty tooltip.
		if(idx >= statusList.Count)
		{
			guiComp.Change(null);
			guiComp.SetTooltipText(string.Empty);
			return;
		}

		guiComp.Change(statusList[idx].Icon);
		guiComp.SetTooltipText(GetTooltip(statusList[idx].TooltipKeyHash));
	}

	/// <summary>
	/// Turns a resource's warning marker on or off. It shows only for a vital resource while the
	/// ship has sub-paths and days to target are positive, and only when daily use times those days
	/// exceeds the stock, the same test UpdateCargo uses.
	/// </summary>
	private void UpdateResourceNotification(ShipSpriteGUIComponent guiComp)
	{
		ShipDB.ResourceType resType = (ShipDB.ResourceType)(guiComp.UIIndex % 6);
		bool showNotif = false;

		if (ShipDB.IsVitalResource(resType) && Ship.GetSubPaths().Count > 0)
		{
			float numLeft = gameDB.Ship.GetResource(resType);
			float daysLeft = Singleton<DBUtils>.Instance.GetCurrentDaysLeftToTarget();

			// With zero days to target no warning is shown, even with an empty stock.
			if (daysLeft > 0)
			{
				float consumed = Singleton<DBUtils>.Instance.GetResourceConsumedPerDay(resType, true);
				bool isSafe = (consumed * daysLeft) <= numLeft;
				showNotif = !isSafe;
			}
		}

		guiComp.gameObject.SetActive(showNotif);
	}

	/// <summary>
	/// Routes a dirty component to its update method by ID and casts it to the component type that
	/// method expects. IDs without a case, such as the buttons, slots and CrewBox, are not redrawn
	/// here.
	/// </summary>
	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		switch (comp.ID)
		{
			case (int)ShipGUIType.Compartment:
				UpdateCompartment((ShipCompartmentGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ShipType:
				UpdateShipType((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.Speed:
				UpdateSpeed((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.Hull:
				UpdateHull((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.Morale:
				UpdateMorale((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.Crew:
				UpdateCrew((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ShipName:
				UpdateShipName((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CargoNumber:
				UpdateCargo((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.DeliveryCargoNumber:
				UpdateDeliveryCargo((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CargoLeft:
				UpdateCargoLeft((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.TabSprite:
				UpdateTabSprite((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.HourglassIcon:
				UpdateHourglassButton((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CloseIcon:
				UpdateCloseButton((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CargoIcon:
				UpdateCargoIcon((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.RationingIcon:
				UpdateRationingButton((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CargoCurrent:
				UpdateCargoCurrent((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.CargoTotal:
				UpdateCargoTotal((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.HullCompact:
				UpdateHullCompact((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ExpandSprite:
				UpdateExpandButton((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ExpandText:
				UpdateExpandText((ShipTextGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ExpandOverlay:
				UpdateExpandOverlay((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ShipIcon:
				UpdateShipIcon((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ShipQualityIcon:
				UpdateShipQualityIcon((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.HullChangeIcon:
				UpdateHullChangeIcon((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.HelpIcon:
				UpdateHelpButton((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.StatusIcon:
				UpdateStatusIcon((ShipSpriteGUIComponent)comp.component);
				break;
			case (int)ShipGUIType.ResourceNotification:
				UpdateResourceNotification((ShipSpriteGUIComponent)comp.component);
				break;
		}
	}

	protected override void UpdateAllGUIComponents()
	{
	}

	/// <summary>
	/// Redraws the tab sprites.
	/// </summary>
	public void OnGUIUpActivation()
	{
		SetComponentsDirty((int)ShipGUIType.TabSprite);
	}

	/// <summary>
	/// Reactivates the child that Hide turned off, then re-runs the base level setup through
	/// OnShowUI.
	/// </summary>
	public void ShowUI()
	{
		transform.GetChild(0).gameObject.SetActive(true);
		OnShowUI();
	}

	/// <summary>
	/// Button hover dispatch by GUI type; the result tells the caller whether the hover was
	/// handled, and unlisted types return false.
	/// </summary>
	public bool OnHover(ShipButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			// Tab hover only records the index; LateUpdate resets it at the end of the frame.
			case ShipGUIType.TabButton:
				tabIndexHighlight = guiComp.UIIndex;
				SetComponentsDirty((int)ShipGUIType.TabSprite);
				return true;
			case ShipGUIType.CloseButton:
				return OnCloseHover(guiComp);
			case ShipGUIType.HourglassButton:
				return OnHourglassHover(guiComp);
			case ShipGUIType.RationingButton:
				return OnRationingHover(guiComp);
			case ShipGUIType.ExpandButton:
				return OnExpandHover(guiComp);
			case ShipGUIType.HelpButton:
				return OnHelpHover(guiComp);
			default:
				return false;
		}
	}

	/// <summary>
	/// Ignored while CantOpen is set; otherwise redraws the expand sprite, text and overlay in
	/// their hovered state.
	/// </summary>
	bool OnExpandHover(ShipButtonGUIComponent guiComp)
	{
		if(CantOpen == false)
		{
			expandHovered = true;
			SetComponentsDirty((int)ShipGUIType.ExpandSprite);
			SetComponentsDirty((int)ShipGUIType.ExpandText);
			SetComponentsDirty((int)ShipGUIType.ExpandOverlay);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Records the hovered rationing button so only that one draws in its selected form.
	/// </summary>
	bool OnRationingHover(ShipButtonGUIComponent guiComp)
	{
		rationingSelected = guiComp.UIIndex;
		SetComponentsDirty((int)ShipGUIType.RationingIcon);
		return true;
	}

	/// <summary>
	/// Toggles rationing for resource UIIndex and redraws both rationing buttons and cargo icons,
	/// whose sprites depend on the rationed state.
	/// </summary>
	bool OnRationingClick(ShipButtonGUIComponent guiComp)
	{
		gameDB.Ship.ToggleRationing((ShipDB.ResourceType)guiComp.UIIndex);
		SetComponentsDirty((int)ShipGUIType.RationingIcon);
		SetComponentsDirty((int)ShipGUIType.CargoIcon);
		return true;
	}
	
	/// <summary>
	/// Hourglass and close hover exclude each other: each sets its own flag, clears the other, and
	/// redraws both icons.
	/// </summary>
	bool OnHourglassHover(ShipButtonGUIComponent guiComp)
	{
		hourglassHovered = true;
		closeHovered = false;
		SetComponentsDirty((int)ShipGUIType.HourglassIcon);
		SetComponentsDirty((int)ShipGUIType.CloseIcon);
		return true;
	}

	/// <summary>
	/// Flips the GUIConfig hourglass flag that UpdateHourglassButton reads.
	/// </summary>
	bool OnHourglassClick(ShipButtonGUIComponent guiComp)
	{
		gameDB.GUIConfig.ShipHourglassActive = !gameDB.GUIConfig.ShipHourglassActive;
		SetComponentsDirty((int)ShipGUIType.HourglassIcon);
		return true;
	}

	/// <summary>
	/// The hover flag is set even when popups are unavailable, but the hover counts as handled only
	/// if a tutorial popup can be shown.
	/// </summary>
	bool OnHelpHover(ShipButtonGUIComponent guiComp)
	{
		helpHovered = true;
		SetComponentsDirty((int)ShipGUIType.HelpIcon);
		return simEventManager.CanShowTutorialPopup();
	}

	/// <summary>
	/// Opens the ShipCrew tutorial popup only when allowed; otherwise the click is not handled.
	/// </summary>
	bool OnHelpClick(ShipButtonGUIComponent guiComp)
	{
		if (simEventManager.CanShowTutorialPopup())
		{
			tutorialPopupManager.ShowPopup(TutorialPopupManager.TutorialPopupType.ShipCrew);
			SetComponentsDirty((int)ShipGUIType.HelpIcon);
			return true;
		}

		return false;
	}

	/// <summary>
	/// The panel is not collapsed here: LateUpdate reads the flag and calls SetExpanded(false).
	/// </summary>
	bool OnCloseClick(ShipButtonGUIComponent guiComp)
	{
		close = true;
		return true;
	}

	/// <summary>
	/// Expands the panel unless CantOpen is set.
	/// </summary>
	bool OnExpandClick(ShipButtonGUIComponent guiComp)
	{
		if(CantOpen == false)
		{
			SetExpanded(true);
			return true;
		}

		return false;
	}

	bool OnCloseHover(ShipButtonGUIComponent guiComp)
	{
		closeHovered = true;
		hourglassHovered = false;
		SetComponentsDirty((int)ShipGUIType.CloseIcon);	
		SetComponentsDirty((int)ShipGUIType.HourglassIcon);
		return true;
	}


	/// <summary>
	/// Clears every button hover flag that is still set and redraws only the elements whose state
	/// changed.
	/// </summary>
	protected override void OnHoverNothing()
	{
		if (closeHovered)
		{
			closeHovered = false;
			SetComponentsDirty((int)ShipGUIType.CloseIcon);
		}

		if (helpHovered)
		{
			helpHovered = false;
			SetComponentsDirty((int)ShipGUIType.HelpIcon);
		}

		if (hourglassHovered)
		{
			hourglassHovered = false;
			SetComponentsDirty((int)ShipGUIType.HourglassIcon);
		}

		// -1 means no rationing button is hovered.
		if (rationingSelected != -1)
		{
			rationingSelected = -1;
			SetComponentsDirty((int)ShipGUIType.RationingIcon);
		}

		if (expandHovered)
		{
			expandHovered = false;
			SetComponentsDirty((int)ShipGUIType.ExpandSprite);
			SetComponentsDirty((int)ShipGUIType.ExpandText);
			SetComponentsDirty((int)ShipGUIType.ExpandOverlay);
		}
	}

	/// <summary>
	/// Expands or closes the ship gui.
	/// </summary>
	/// <param name="expand">whether the ship gui should be expanded</param>
	public void SetExpanded(bool expand)
	{
		// Only a real change of state does anything, so repeated calls with the same value are
		// ignored.
		bool wasExpanded = ExpandedGUI.activeInHierarchy;

		if (wasExpanded ^ expand)
		{
			ClosedGUI.SetActive(!expand);
			ExpandedGUI.SetActive(expand);

			// Opening first runs CheckShipType so the expanded panel shows the current ship and
			// bindings, then tells the coordinator and shows the GUI; closing tells the
			// coordinator and hides it.
			if (wasExpanded == false)
			{
				CheckShipType();
				Singleton<NavigationGUICoordinator>.Instance.OnShipExpanded();
				ShowGUI();
			}
			else
			{
				Singleton<NavigationGUICoordinator>.Instance.OnShipClosed();
				HideGUI();
			}
		}
	}

	/// <summary>
	/// Button click dispatch by GUI type; unlisted types, including tabs, return false.
	/// </summary>
	public bool OnClick(ShipButtonGUIComponent guiComp)
	{
		switch (guiComp.GUIType)
		{
			case ShipGUIType.ExpandButton:
				return OnExpandClick(guiComp);
			case ShipGUIType.CloseButton:
				return OnCloseClick(guiComp);
			case ShipGUIType.HourglassButton:
				return OnHourglassClick(guiComp);
			case ShipGUIType.RationingButton:
				return OnRationingClick(guiComp);
			case ShipGUIType.HelpButton:
				return OnHelpClick(guiComp);
			default:
				return false;
		}
	}

	/// <summary>
	/// Hovering an occupied slot highlights it and reports the occupant to the coordinator: -1 for
	/// the captain, otherwise the member's hired-list index from its ID. Empty slots are not
	/// handled.
	/// </summary>
	public bool OnHover(ShipSlotGUIComponent guiComp)
	{
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.GetCompartment(), guiComp.UIIndex);
		
		if(roomAssignment == null)
		{
			return false;
		}

		// Unlike HighlightMember, this does not set compartmentHighlightThisFrame.
		SlotHighlight = guiComp;

		if (roomAssignment.CrewIndex == -1)
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCrewMemberHovered(-1, NavigationGUICoordinator.GUIType.Ship);
		}
		else
		{
			int index = gameDB.GetHiredMemberIndexFromID(roomAssignment.CrewIndex);
			Singleton<NavigationGUICoordinator>.Instance.OnCrewMemberHovered(index, NavigationGUICoordinator.GUIType.Ship);
		}

		SetComponentsDirty((int)ShipGUIType.Compartment);

		return true;
	}

	/// <summary>
	/// Clicking an occupied slot selects its occupant through the coordinator, captain or crew
	/// member by hired-list index, and marks the slot as clicked. Empty slots are not handled.
	/// </summary>
	public bool OnClick(ShipSlotGUIComponent guiComp)
	{
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.GetCompartment(), guiComp.UIIndex);
		
		if(roomAssignment == null)
		{
			return false;
		}

		if (roomAssignment.CrewIndex == -1)
		{
			Singleton<NavigationGUICoordinator>.Instance.OnCaptainSelected(NavigationGUICoordinator.GUIType.Ship, true);
		}
		else
		{
			int index = gameDB.GetHiredMemberIndexFromID(roomAssignment.CrewIndex);
			Singleton<NavigationGUICoordinator>.Instance.OnCrewMemberSelected(index, NavigationGUICoordinator.GUIType.Ship, true);
		}

		SlotClicked = guiComp;

		SetComponentsDirty((int)ShipGUIType.Compartment);
		return true;
	}

	/// <summary>
	/// A drag can start only from a real, occupied slot that is not the drag proxy itself, and only
	/// while DisableDrag is off.
	/// </summary>
	public bool CanDrag(ShipSlotGUIComponent guiComp)
	{
		if (guiComp == null || guiComp.gameObject == DragSlot || DisableDrag)
		{
			return false;
		}

		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.GetCompartment(), guiComp.UIIndex);

		if (roomAssignment == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Starts dragging a slot's occupant: the DragSlot proxy takes the occupant's sprite and level
	/// with no background, becomes the dragged object, and the source slot is tinted.
	/// </summary>
	public bool OnDragStart(ShipSlotGUIComponent guiComp)
	{
		if(CanDrag(guiComp) == false)
		{
			return false;
		}
		
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(guiComp.GetCompartment(), guiComp.UIIndex);
		// The click selection is cleared so the old slot stops drawing focused during the drag.
		SlotClicked = null;//clear any previous click on a slot

		// DragSlot must carry a ShipSlotGUIComponent; it is the object shown under the pointer.
		ShipSlotGUIComponent tmpGuiComp = DragSlot.GetComponent<ShipSlotGUIComponent>();

		if (roomAssignment.CrewIndex == -1)
		{
			tmpGuiComp.Change(null, Singleton<ShipGUISingleton>.Instance.CaptainInSlotSprite, Singleton<DBUtils>.Instance.GetCaptainLevel(), false);
		}
		else
		{
			CrewMember member = gameDB.Crew.GetCrewMemberFromID(roomAssignment.CrewIndex);
			tmpGuiComp.Change(null, Singleton<ShipGUISingleton>.Instance.MemberInSlotClassSprites[(int)member.Class], Singleton<DBUtils>.Instance.GetCrewMemberLevel(member), false);
		}
		
		// SlotDragStart is set after the proxy is active, and from here IsDraggingSlot reports
		// true.
		SetDraggedObject(DragSlot);
		DragSlot.SetActive(true);
		SlotDragStart = guiComp;
		guiComp.SetColor(Singleton<ShipGUISingleton>.Instance.DragSlotSpriteColor);

		return true;
	}

	/// <summary>
	/// Starts a drag from a crew box: UIIndex is a position in HiredCrew, resolved to the member's
	/// assigned slot, and the slot overload is used.
	/// </summary>
	public bool OnDragStart(ShipButtonGUIComponent guiComp)
	{
		if(guiComp.GUIType != ShipGUIType.CrewBox)
		{
			return false;
		}

		// Boxes past the hired crew count hold nobody and cannot be dragged.
		if(guiComp.UIIndex >= gameDB.HiredCrew.Count)
		{
			return false;
		}

		CrewMember member = gameDB.Crew.GetCrewMemberFromID(gameDB.HiredCrew[guiComp.UIIndex]);
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCrewIndex(member.ID);

		if (roomAssignment == null)
		{
			return false;
		}

		ShipSlotGUIComponent slotGui = GetSlotFromAssignment(roomAssignment);
		// A member without an assignment returns earlier; a null slot is refused by CanDrag.
		return OnDragStart(slotGui);
	}

	/// <summary>
	/// Accepts hovering a slot during a drag only if it is not the source slot and its compartment
	/// allows members; an accepted slot draws focused.
	/// </summary>
	public bool OnDragOver(ShipSlotGUIComponent guiComp)
	{
		if (guiComp == SlotDragStart)
			return false; // Cant drop on self

		ShipsDB.ShipCompartmentType compartment = guiComp.GetCompartment();
		ShipCompartmentDB compartmentInfo = gameStaticDB.Ships.GetCompartment(compartment);

		if (!compartmentInfo.AllowsMemberIn)
			return false; // Cant drop here

		SlotDraggedOver = guiComp;

		SetComponentsDirty((int)ShipGUIType.Compartment);

		return true;
	}

	/// <summary>
	/// Ends a drag that did not land: the source tint is reset, drag state cleared, the proxy
	/// hidden, and the slot passed in is treated as clicked. SlotDragStart must be set when this is
	/// called.
	/// </summary>
	public void OnDragCancelled(ShipSlotGUIComponent guiComp)
	{
		SlotDragStart.SetColor(Singleton<ShipGUISingleton>.Instance.DefaultSlotSpriteColor);
		SlotDragStart = null;
		SlotDraggedOver = null;
		DragSlot.SetActive(false);

		//just a click
		OnClick(guiComp);
		SetComponentsDirty((int)ShipGUIType.Compartment);
	}

	/// <summary>
	/// Crew-box form: resolves the box's member to their slot the same way as OnDragStart and
	/// cancels the drag on that slot.
	/// </summary>
	public void OnDragCancelled(ShipButtonGUIComponent guiComp)
	{
		if (guiComp.GUIType != ShipGUIType.CrewBox)
		{
			return;
		}

		if (guiComp.UIIndex >= gameDB.HiredCrew.Count)
		{
			return;
		}

		CrewMember member = gameDB.Crew.GetCrewMemberFromID(gameDB.HiredCrew[guiComp.UIIndex]);
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCrewIndex(member.ID);

		if (roomAssignment == null)
		{
			return;
		}

		ShipSlotGUIComponent slotGui = GetSlotFromAssignment(roomAssignment);
		OnDragCancelled(slotGui);
	}

	/// <summary>
	/// Only clears drag state and the proxy; the assignment itself is changed in OnDrop.
	/// </summary>
	public void OnDragSuccessful(ShipSlotGUIComponent guiComp)
	{
		SlotDraggedOver = null;
		DragSlot.SetActive(false);
		SlotDragStart.SetColor(Singleton<ShipGUISingleton>.Instance.DefaultSlotSpriteColor);
		SlotDragStart = null;
	}

	/// <summary>
	/// Crew-box form of OnDragSuccessful, resolving the member's slot like the other crew-box
	/// handlers.
	/// </summary>
	public void OnDragSuccessful(ShipButtonGUIComponent guiComp)
	{
		if (guiComp.GUIType != ShipGUIType.CrewBox)
		{
			return;
		}

		if (guiComp.UIIndex >= gameDB.HiredCrew.Count)
		{
			return;
		}

		CrewMember member = gameDB.Crew.GetCrewMemberFromID(gameDB.HiredCrew[guiComp.UIIndex]);
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCrewIndex(member.ID);

		if (roomAssignment == null)
		{
			return;
		}

		ShipSlotGUIComponent slotGui = GetSlotFromAssignment(roomAssignment);
		OnDragSuccessful(slotGui);
	}

	/// <summary>
	/// Leaving every slot during a drag removes the focus from the last slot passed over.
	/// </summary>
	protected override void OnDragOverNothing()
	{
		SlotDraggedOver = null;
		SetComponentsDirty((int)ShipGUIType.Compartment);
	}

	/// <summary>
	/// Completes a drop: the dragged occupant's assignment is moved to the target compartment and
	/// slot, the target is clicked so its new occupant is selected, and the coordinator is told the
	/// arrangement changed.
	/// </summary>
	public bool OnDrop(ShipSlotGUIComponent guiComp)
	{
		if (guiComp == SlotDragStart)
		{
			OnClick(SlotDragStart);
			return false; // dropping to itself
		}

		ShipsDB.ShipCompartmentType compartment = guiComp.GetCompartment();
		ShipCompartmentDB compartmentInfo = gameStaticDB.Ships.GetCompartment(compartment);

		if (!compartmentInfo.AllowsMemberIn)
			return false; // Cant drop here

		// The assignment is read from the source slot at drop time, using SlotDragStart's
		// compartment and index.
		CrewRoomAssignment roomAssignment = gameDB.Ship.GetAssignmentFromCompartment(SlotDragStart.GetCompartment(), SlotDragStart.UIIndex);
		gameDB.Ship.DoAssignment(roomAssignment, guiComp.GetCompartment(), guiComp.UIIndex);
		OnClick(guiComp);

		SetComponentsDirty((int)ShipGUIType.Compartment);
		Singleton<NavigationGUICoordinator>.Instance.OnSlotAssignmentChanged();

		return true;
	}

	/// <summary>
	/// Sets the no-tab value and a cache time Time.time never reaches, then builds the ship and its
	/// rooms.
	/// </summary>
	protected override void Init()
	{
		tabIndexHighlight = -1;
		statusCacheTime = float.MaxValue;

		CheckShipType();
	}

	/// <summary>
	/// Order matters: the ship prefab is rebuilt first, compartments are then bound to its GUIs,
	/// DBUtils then fixes the crew arrangement, and finally every component is marked for redraw.
	/// </summary>
	public void CheckShipType()
	{
		UpdateShip();
		SetupRooms();
		Singleton<DBUtils>.Instance.FixCrewArrangement();
		SetAllComponentsDirty();
	}

	/// <summary>
	/// Runs after the frame's updates: marks the live stat elements dirty, resets short-lived tab
	/// and slot highlights, applies a pending close, and handles the ship hotkey.
	/// </summary>
	void LateUpdate()
	{
		// These values can change without any event here, so they are redrawn every frame.
		SetComponentsDirty((int)ShipGUIType.Speed);
		SetComponentsDirty((int)ShipGUIType.Hull);
		SetComponentsDirty((int)ShipGUIType.HullCompact);
		SetComponentsDirty((int)ShipGUIType.CargoCurrent);
		SetComponentsDirty((int)ShipGUIType.CargoTotal);
		SetComponentsDirty((int)ShipGUIType.CargoNumber);
		SetComponentsDirty((int)ShipGUIType.CargoLeft);
		SetComponentsDirty((int)ShipGUIType.Morale);
		SetComponentsDirty((int)ShipGUIType.HullChangeIcon);
		SetComponentsDirty((int)ShipGUIType.StatusIcon);
		SetComponentsDirty((int)ShipGUIType.ResourceNotification);

		if (tabIndexHighlight != -1)
		{
			tabIndexHighlight = -1;
			SetComponentsDirty((int)ShipGUIType.TabSprite);
		}

		// A hover highlight survives only while the frame's flag stays set; otherwise it is
		// dropped and the compartments are redrawn.
		if (SlotHighlight != null && !compartmentHighlightThisFrame)
		{
			SlotHighlight = null;
			SetComponentsDirty((int)ShipGUIType.Compartment);
		}

		// Collapses the panel on the frame the close button was clicked and resets the request.
		if (close)
		{
			SetExpanded(false);
			close = false;
		}

		//hack for DragSlot
		if (mouseScreenOffsetOnDrag != Vector2.zero && DragSlot.activeInHierarchy)
		{
			// While the drag proxy is shown, the base class's drag offset is kept at zero.
			mouseScreenOffsetOnDrag = Vector2.zero;
		}

		// The ship hotkey toggles the expanded state unless CantOpen is set.
		if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.Ship) && !CantOpen)
		{
			SetExpanded(!(ExpandedGUI.activeInHierarchy));
		}
	}
}
