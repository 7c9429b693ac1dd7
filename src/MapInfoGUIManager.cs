/*
 * Drives the map tooltip panel that describes the grid cell under the mouse. Each frame LateUpdate
 * marks every component dirty, and the base GUIManager then routes each one through
 * UpdateGUIComponent by its type ID. Text and icon components use their UIIndex as a slot:
 * GetItemAtSlot runs that slot's selector, which writes the chosen MapInfoItem and format
 * parameters into shared fields that the caller reads right after. Background pieces instead pick
 * the walkable or blocked variant and attach to one of two anchors, depending on whether the map
 * header is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MapInfoGUIManager : GUIManager
{
	public enum MapInfoGUIType
	{
		Background,
		TextItem,
		IconItem,
	};

	#region Vars
	public GameObject[]				GUIObjects;
	public GameObject				WithHeaderAnchor;
	public GameObject				WithoutHeaderAnchor;
	
	public SimulationEventManager	SimEventManager;
	public FogOfWarManager			FogOfWar;
	public NavigationModifiersManager	ModifierManager;
	public VisibilityGraphData		GraphData;
	public NavigationCameraController CameraController;

	private SeaAreasManager			seaAreas;
	
	private GenericPopupManager		popupManager;

	/// <summary>
	/// GetItemAtSlot indexes this array by a component's UIIndex, so text and icon components need
	/// an index inside the array's bounds.
	/// </summary>
	private UnityAction[]			ItemSelectionFuncs;
	/// <summary>
	/// The selectors have no return values: they write here and into out_StringParams, and each
	/// read must follow its selector call with no other selector in between.
	/// </summary>
	private MapInfoItem				out_Item;
	private string[]				out_StringParams;
	
	/// <summary>
	/// Cached result of CellUnderMouse, valid for the frame whose Time.time is in
	/// lastTimeMouseCheck.
	/// </summary>
	private GridCell				cellUnderMouse;
	private float					lastTimeMouseCheck;
	#endregion

	#region Initialisation
	protected override void OnLevelLoaded()
	{
		base.OnLevelLoaded();
		// Set up before Init, which marks components dirty; the update methods rely on these
		// actions and managers.
		ItemSelectionFuncs = Utils.GetActionsFromIntegers(this, "ItemSelection_", 5);
		
		popupManager = FindObjectOfType<GenericPopupManager>();
		
		seaAreas = FindObjectOfType<SeaAreasManager>();
		
		Init();
	}
	#endregion

	#region Functions
	private GridCell CellUnderMouse
	{
		get
		{
			// Time.time stays the same within a frame, so many components querying the cell in one
			// frame trigger a single lookup.
			if (Time.time != lastTimeMouseCheck)
			{
				Vector2 v = CameraController.MainCamera.MouseToWorldPoint();
				// A cell is looked up only when the top collider on the map layer is non-null;
				// anywhere else the cell counts as none and the panel clears.
				if (Singleton<ColliderManager>.Instance.GetTopCollider(GraphData.MapLayer) != null)
				{
					cellUnderMouse = GraphData.Grid.GetCellFromPosition(v.x, v.y, false);
				}
				else
				{
					cellUnderMouse = null;
				}
				lastTimeMouseCheck = Time.time;
			}
			return cellUnderMouse;
		}
	}
	
	private void ItemSelection_0()
	{
		GridCell					curCell = CellUnderMouse;
		if (curCell == null)
		{
			out_Item = null;
			return;
		}
		
		// Slot 0 describes the cell type; First throws if Items has no slot-0 entry for that type.
		out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 0 && i.EntryIndex == (int)curCell.CellType);
		if (curCell.IsWalkable())
		{
			bool					isCommon;
			SeaAreasDB.SeaAreaType	area = seaAreas.GetSeaAreaOnCell(curCell, out isCommon);
			
			// Walkable cells supply the calendar name of their sea area as format parameter {0};
			// other cells get no parameters.
			SeaArea					areaSpec = gameStaticDB.SeaAreas.SeaAreas.First(s => s.Area == area);
			
			out_StringParams = new string[]
            {
                areaSpec.CalendarName,
            };
		}
		else
		{
			out_StringParams = new string[]{};
		}
	}
	
	private void ItemSelection_1()
	{
		GridCell					curCell = CellUnderMouse;
		if (curCell == null)
		{
			out_Item = null;
			return;
		}
		
		// Slot 1 shows the fog-of-war level, matched by its enum value against EntryIndex.
		FogOfWarManager.FogOfWarLevel	curLevel = FogOfWar.GetLevelFromCell(curCell);
		
		out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 1 && i.EntryIndex == (int) curLevel);
		out_StringParams = new string[]{};
	}
	
	private void ItemSelection_2()
	{
		GridCell					curCell = CellUnderMouse;
		if (curCell == null)
		{
			out_Item = null;
			return;
		}

		// Finds the first wind spec whose AffectedTiles include this cell's X and Y.
		WindSpec					curWind = gameStaticDB.Winds.Specs.FirstOrDefault(s => s.AffectedTiles.FirstOrDefault(t => t.X == curCell.X && t.Y == curCell.Y) != null);
		// No wind, or a wind with no prevailing direction, shows the slot-2 inactive entry;
		// otherwise the active entry whose EntryIndex is the wind direction.
		if (curWind == null || curWind.Prevailing == WindsManager.PrevailingWindType.NoPrevailingWind)
		{
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 2 && i.EntryActive == false);
		}
		else
		{
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 2 && i.EntryActive == true && i.EntryIndex == (int) curWind.Direction);
		}
		out_StringParams = new string[]{};
	}
	
	private void ItemSelection_3()
	{
		GridCell						curCell = CellUnderMouse;
		if (curCell == null)
		{
			out_Item = null;
			return;
		}
		
		// Whaling-area modifiers under the mouse count when visible and revealed by fog of war, or
		// always when the debug ShowAllModifiers flag is set.
		List<Modifier>					modifiers = ModifierManager.GetModifiersOnMouse().Where(m => ModifierInfo.IsWhalingArea(m.Type) && (m.Visible && m.FogOfWarVisible || gameStaticDB.Debug.ShowAllModifiers)).ToList();
		if (modifiers.Count == 0)
		{
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 3 && i.EntryActive == false && i.EntryIndex == 0);
			out_StringParams = new string[]{};
		}
		else
		{
			// With several overlapping whaling areas, only the first decides both the active state
			// and the entry shown.
			bool						active = Singleton<DBUtils>.Instance.IsWhalingAreaActive(modifiers[0].ID);
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 3 && i.EntryActive == active && i.EntryIndex == (int) modifiers[0].Type);
			out_StringParams = new string[]{};
		}
	}
	
	private void ItemSelection_4()
	{
		GridCell						curCell = CellUnderMouse;
		if (curCell == null)
		{
			out_Item = null;
			return;
		}
		
		List<Modifier>					modifiers = ModifierManager.GetModifiersOnMouse().Where(m => ModifierInfo.IsWarningArea(m.Type) && (m.Visible && m.FogOfWarVisible || gameStaticDB.Debug.ShowAllModifiers)).ToList();
		if (modifiers.Count == 0)
		{
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 4 && i.EntryActive == false);
			out_StringParams = new string[]{};
		}
		else
		{
			// The entry is chosen by how many warnings overlap: two warning areas select the
			// slot-4 entry with EntryIndex 2, and their names fill {0} and {1}.
			out_Item = Singleton<MapInfoGUISingleton>.Instance.Items.First(i => i.EntrySlot == 4 && i.EntryActive == true && i.EntryIndex == modifiers.Count);
			out_StringParams = new string[modifiers.Count];
			for (int i = 0; i < modifiers.Count; i++)
			{
				ModifierInfo			info = gameStaticDB.Modifiers.ModifiersSpec.First(m => m.Type == modifiers[i].Type);
				out_StringParams[i] = info.Name;
			}
		}
	}

	private MapInfoItem GetItemAtSlot(int slot)
	{
		ItemSelectionFuncs[slot]();
		
		return out_Item;
	}

	private bool IsMapHeaderActive()
	{
		// The header counts as showing while a captain can level up or while the simulation is not
		// running.
		return popupManager.CanLevelUpCaptain() || !SimEventManager.IsRunning();
	}
	
	private void UpdateBackground(MapInfoSpriteGUIComponent guiComp)
	{
		GridCell					curCell = CellUnderMouse;
		if (curCell == null)
		{
			guiComp.gameObject.SetActive(false);
			return;
		}

		if (curCell.IsWalkable())
		{
			// UIIndex 0 is the background for walkable cells and UIIndex 1 the one for blocked
			// cells; only the matching piece stays active.
			guiComp.gameObject.SetActive(guiComp.UIIndex == 0);
		}
		else
		{
			guiComp.gameObject.SetActive(guiComp.UIIndex == 1);
		}

		if (IsMapHeaderActive())
		{
			guiComp.transform.parent = WithHeaderAnchor.transform;
		}
		else
		{
			guiComp.transform.parent = WithoutHeaderAnchor.transform;
		}
		// Zeroing the local position after reparenting snaps the background onto whichever anchor
		// it now belongs to.
		guiComp.transform.localPosition = Vector3.zero;
	}
	
	private void UpdateTextItem(MapInfoTextGUIComponent guiComp)
	{
		MapInfoItem					item = GetItemAtSlot(guiComp.UIIndex);
		if (item == null)
		{
			// No cell under the mouse: the text is cleared.
			guiComp.Change(string.Empty, Color.black);
			return;
		}

		// string.Format runs only when parameters exist, so entries without parameters are shown
		// as written, braces included.
		if (out_StringParams.Length == 0)
		{
			guiComp.Change(item.Text, item.TextColor);
		}
		else
		{
			guiComp.Change(string.Format(item.Text, out_StringParams), item.TextColor);
		}
	}
	
	private void UpdateIconItem(MapInfoSpriteGUIComponent guiComp)
	{
		MapInfoItem					item = GetItemAtSlot(guiComp.UIIndex);
		if (item == null)
		{
			guiComp.Change(null);
			return;
		}

		// The icon shows WarningIcon only for items flagged HasWarning, and is cleared in every
		// other case.
		guiComp.Change(item.HasWarning ? Singleton<MapInfoGUISingleton>.Instance.WarningIcon : null);
	}

	protected override void UpdateAllGUIComponents()
	{
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp)
	{
		// The component's ID is the MapInfoGUIType it reports through GetGuiID; IDs outside the
		// three cases are ignored.
		switch ((MapInfoGUIType)comp.ID)
		{
			case MapInfoGUIType.Background:
				UpdateBackground((MapInfoSpriteGUIComponent) comp.component);
				break;
			case MapInfoGUIType.TextItem:
				UpdateTextItem((MapInfoTextGUIComponent) comp.component);
				break;
			case MapInfoGUIType.IconItem:
				UpdateIconItem((MapInfoSpriteGUIComponent) comp.component);
				break;
		}
	}
	#endregion

	#region Init
	protected override void Init()
	{
		for (int i = 0; i < GUIObjects.Length; i++)
		{
			// Every panel object is switched on here; hiding afterwards is left to
			// UpdateBackground.
			GUIObjects[i].SetActive(true);
		}
		SetAllComponentsDirty();
	}
	#endregion

	#region Update
	void LateUpdate()
	{
		// Marking all components dirty every frame keeps the panel in step with the mouse, since
		// the cell under it can change at any time.
		SetAllComponentsDirty();
	}
	#endregion
}
