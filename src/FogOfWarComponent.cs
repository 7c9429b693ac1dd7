/*
 * Lets a scene object take part in fog of war. It registers with the fog manager on Start and
 * unregisters on destroy, and the manager asks it whether it is active and which grid cells it
 * covers, then pushes a fog level to it. Each query is routed through a UnityEvent wired in the
 * inspector to one of the public strategy methods below. Those methods write into the private
 * in_/out_ fields or the cell list, which the caller then reads back. An unwired event leaves the
 * default result: Vector2.zero, false, or a null cell list.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Smooth.Slinq;

public class FogOfWarComponent : MonoBehaviour
{
	/// <summary>
	/// Deepest fog level at which the object is still shown; Sailing is 0 and Unexplored 2, so a
	/// higher value keeps it visible in more fog.
	/// </summary>
	public FogOfWarManager.FogOfWarLevel LeastVisibleLevel;
	public FogOfWarManager.FogOfWarLevel Visibility;
	public bool Initialized;

	public UnityEvent PositionCallback;
	public UnityEvent SetVisibilityCallback;
	public UnityEvent GetTilesCallback;
	public UnityEvent IsSpottedCallback;
	public UnityEvent SetSpottedCallback;
	public UnityEvent IsActiveCallback;
	
	
	private FogOfWarManager fogOfWarManager;
	private GameDB gameDB;

	private List<GridCell> cells;
	private Vector2 lastRegisteredPosition;

	/// <summary>
	/// Last visibility applied; it starts true, which is why the first OnChangeVisibility relies on
	/// Initialized to force an update.
	/// </summary>
	private bool visible;

	private bool in_Visibility;
	private Vector2 out_Position;
	private bool out_Spotted;
	private bool out_Active;
	/// <summary>
	/// Spotted flag used by the Default strategies; Start resets it to false, overriding any
	/// inspector value.
	/// </summary>
	public bool Spotted_Temp;
	
	void Start()
	{
		cells = null;
		visible = true;
		Spotted_Temp = false;

		gameDB = Singleton<LevelManager>.Instance.gameDB;
		fogOfWarManager = Singleton<DBUtils>.Instance.fogOfWarManager;
		
		fogOfWarManager.RegisterComponent(this);
	}

	void OnDestroy()
	{
		if(fogOfWarManager != null)
		{
			fogOfWarManager.UnregisterComponent(this);
		}
	}

	bool IsSpotted()
	{
		IsSpottedCallback.Invoke();
		return out_Spotted;
	}

	private void SetSpotted()
	{
		SetSpottedCallback.Invoke();
	}

	private Vector2 GetPosition()
	{
		// Cleared first so that a callback which writes nothing yields Vector2.zero rather than a
		// stale position.
		out_Position = Vector2.zero;
		PositionCallback.Invoke();
		return out_Position;
	}

	bool IsVisibleAtLevel(FogOfWarManager.FogOfWarLevel level)
	{
		// An object that shows only down to Explored appears in explored fog only once it has been
		// spotted; every other case compares enum order.
		if(level == FogOfWarManager.FogOfWarLevel.Explored && LeastVisibleLevel == FogOfWarManager.FogOfWarLevel.Explored)
		{
			return IsSpotted();
		}

		bool isVis = LeastVisibleLevel >= level;

		return isVis;
	}

	private void SetVisibility(bool vis)
	{
		// Must be set before invoking, because the SetVisibility_ handlers read in_Visibility.
		in_Visibility = vis;
		SetVisibilityCallback.Invoke();
		visible = vis;
	}

	public bool IsActive()
	{
		out_Active = false;
		IsActiveCallback.Invoke();
		return out_Active;
	}

	public List<GridCell> GetTiles()
	{
		Vector2 currentPosition = GetPosition();
		// Cells are recomputed only when the position moved or none were computed yet; otherwise
		// the cached list is returned.
		if(currentPosition != lastRegisteredPosition || cells == null)
		{
			lastRegisteredPosition = currentPosition;
			
			GetTilesCallback.Invoke();
		}

		return cells;
	}

	public void OnChangeVisibility(FogOfWarManager.FogOfWarLevel newLevel)
	{
		// Example: a first call with Explored on an object whose LeastVisibleLevel is Unexplored
		// applies SetVisibility(true) while Initialized is false; a repeat Explored call
		// afterwards does nothing.
		if(newLevel != Visibility || !Initialized)
		{		
			// Entering Sailing marks the object spotted, which later lets an Explored-only object
			// stay visible in explored fog.
			if(newLevel == FogOfWarManager.FogOfWarLevel.Sailing)
			{
				SetSpotted();
			}

			Visibility = newLevel;
			
			bool isVis = IsVisibleAtLevel(newLevel);

			// XOR is true only when the computed visibility differs from the last one applied.
			if(isVis ^ visible || !Initialized)
			{		
				SetVisibility(isVis);
			}

			Initialized = true;
		}
	}

	void OnDrawGizmosSelected()
	{
		if(cells == null)
			return;

		Gizmos.color = Color.green;
		foreach(GridCell cell in cells)
		{
			Vector2[] corners = Singleton<DBUtils>.Instance.GraphData.Grid.GetCellCorners(cell);
			for(int i = 0; i < corners.Length; ++i)
			{
				Gizmos.DrawLine (corners[i], corners[(i+1)%corners.Length]);
			}
		}
	}

	public void Position_CurrentTransform()
	{
		out_Position = transform.position;
	}

	public void Position_CurrentLocalTransform()
	{
		out_Position = transform.localPosition;
	}

	public void SetVisibility_CurrentGameObject()
	{
		gameObject.SetActive(in_Visibility);
	}

	public void SetVisibility_Pirate()
	{
		transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = in_Visibility;

		if(in_Visibility)
		{
			PirateBehaviour pirate = GetComponent<PirateBehaviour>();
			pirate.OnSetVisible();
		}
	}

	public void SetVisibility_FirstChildSpriteRenderer()
	{
		transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = in_Visibility;
	}

	public void SetVisibility_Modifier()
	{
		NavigationModifierComponent modComp = GetComponent<NavigationModifierComponent>();
		
		// Looks up the modifier that shares this component's ModifierID; IsActive_Modifier uses
		// FirstOrDefault and treats a missing one as inactive.
		Modifier modifier = gameDB.Modifiers.Modifiers.Slinq().First(m => m.ID == modComp.ModifierID);
		
		modifier.FogOfWarVisible = in_Visibility;
	}

	public void GetTiles_CurrentTransform()
	{
		cells = new List<GridCell>();
		cells.Add(Singleton<DBUtils>.Instance.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, false));
	}

	public void GetTiles_BoxCollider()
	{
		GridCell cell = Singleton<DBUtils>.Instance.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, false);
		BoxCollider2D box = GetComponent<BoxCollider2D>();

		cells = Singleton<DBUtils>.Instance.GraphData.Grid.GetCellsInBox(cell, box.size.x, box.size.y);
	}

	public void GetTiles_CircleCollider()
	{
		GridCell cell = Singleton<DBUtils>.Instance.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, false);
		CircleCollider2D circle = GetComponent<CircleCollider2D>();

		cells = Singleton<DBUtils>.Instance.GraphData.Grid.GetCellsInRadius(cell, circle.radius);
	}

	public void GetTiles_CurrentTile()
	{
		ShipNavigation so = GetComponent<ShipNavigation>();
		GridCell cell = so.CurrentCell;
		
		cells = new List<GridCell>();
		
		// A ship with no current cell gives an empty list, which the manager rates Unexplored.
		if(cell != null)
			cells.Add(cell);
	}

	public void IsSpotted_Default()
	{
		out_Spotted = Spotted_Temp;
	}

	public void IsSpotted_Modifier()
	{
		NavigationModifierComponent modComp = GetComponent<NavigationModifierComponent>();
		
		Modifier modifier = gameDB.Modifiers.Modifiers.Slinq().First(m => m.ID == modComp.ModifierID);
		
		out_Spotted = modifier.FogOfWarSpotted;
	}

	public void IsSpotted_Pirate()
	{
		PirateBehaviour pirate = GetComponent<PirateBehaviour>();
		out_Spotted = pirate.Pirate.Spotted;
	}

	public void SetSpotted_Default()
	{
		Spotted_Temp = true;
	}

	public void SetSpotted_Modifier()
	{
		NavigationModifierComponent modComp = GetComponent<NavigationModifierComponent>();
		
		Modifier modifier = gameDB.Modifiers.Modifiers.Slinq().First(m => m.ID == modComp.ModifierID);
		
		modifier.FogOfWarSpotted = true;
	}

	public void SetSpotted_Pirate()
	{
		PirateBehaviour pirate = GetComponent<PirateBehaviour>();
		pirate.OnPirateSpotted();
	}

	public void IsActive_GameObject()
	{
		out_Active = gameObject.activeInHierarchy;
	}

	public void IsActive_Modifier()
	{
		NavigationModifierComponent modComp = GetComponent<NavigationModifierComponent>();
		Modifier modifier = gameDB.Modifiers.Modifiers.Slinq().FirstOrDefault(m => m.ID == modComp.ModifierID);
				
		// A missing modifier, or one that is not Visible, makes the component inactive, so the
		// manager skips it.
		out_Active = modifier != null && modifier.Visible;
	}
}
