/*
 * Tracks which grid cells are in the ship's current sight box (Sailing), which have ever been seen
 * (Explored), and which were seen since the monthly stat was last taken. While the simulation
 * runs, it sets a fog level on each registered FogOfWarComponent every frame. Seen cells live in
 * TilesContainers that split the grid into rectangular clusters, so a lookup scans one cluster's
 * list instead of every cell. State is read from the game database on level load and written back
 * on unload and save. The month's cells are sent to stats on day 1 or on save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using System;

public class TilesCluster
{
	private List<GridCell> tiles;

	private int minX;
	private int maxX;
	private int minY;
	private int maxY;

	public TilesCluster(int curMinX, int curMaxX, int curMinY, int curMaxY)
	{
		tiles = new List<GridCell>((curMaxX - curMinX) * (curMaxY - curMinY));
		minX = curMinX;
		maxX = curMaxX;
		minY = curMinY;
		maxY = curMaxY;

	}

	public bool IsTileOfCluster(GridCell tile)
	{
		return tile.X >= minX && tile.X <= maxX && tile.Y >= minY && tile.Y <= maxY;
	}

	public void Add(GridCell tile)
	{
		// Duplicates are ignored, so re-adding cells already seen changes nothing; the check is
		// linear in the cluster's size.
		if(!tiles.Contains(tile))
			tiles.Add(tile);
	}

	public List<GridCell> GetTiles()
	{
		return tiles;
	}

	public void Clear()
	{
		tiles.Clear();
	}
}
public class TilesContainer
{
	private TilesCluster[] Clusters;

	/// <summary>
	/// maxX and maxY are passed the grid's column and row counts, so the last cluster ends at count
	/// minus 1.
	/// </summary>
	public void Init(int rows, int cols, int maxX, int maxY)
	{
		Clusters = new TilesCluster[rows * cols];
		// Example: 100 columns split into 3 gives width 33.33, so clusters span x 0..32, 33..66
		// and 67..99; rounding both edges keeps neighbours contiguous.
		var columnWidth = (float)maxX/(float)cols;
		var rowHeight = (float)maxY/(float)rows;
		for(int y = 0; y < rows; ++y)
		{
			var curMinY = Mathf.RoundToInt(rowHeight * y);
			var curMaxY = Mathf.RoundToInt(rowHeight * (y + 1)) - 1;
			for(int x = 0; x < cols; ++x)
			{
				var curMinX = Mathf.RoundToInt(columnWidth * x);
				var curMaxX = Mathf.RoundToInt(columnWidth * (x + 1)) - 1;
				TilesCluster cluster = new TilesCluster(curMinX, curMaxX, curMinY, curMaxY);
				Clusters[y * cols + x] = cluster;
			}
		}
	}

	public void AddTile(GridCell cell)
	{
		// First expects some cluster to hold the cell, while ContainsTile tolerates an
		// out-of-range cell by logging and returning false.
		TilesCluster cluster = Clusters.Slinq().First(c => c.IsTileOfCluster(cell));
		cluster.Add(cell);
	}

	public void AddTiles(List<GridCell> tiles)
	{
		tiles.Slinq().ForEach(t => AddTile(t));
	}

	public List<MapTileDB> GetTilesDB()
	{
		List<GridCell> allTiles = new List<GridCell>();
		for(int i = 0; i < Clusters.Length; ++i)
		{
			allTiles.AddRange(Clusters[i].GetTiles());
		}
		return allTiles.Slinq().Select(t => new MapTileDB(t.X, t.Y)).ToList();
	}

	public bool ContainsTile(GridCell tile)
	{
		TilesCluster cluster = Clusters.Slinq().FirstOrDefault(c => c.IsTileOfCluster(tile));

		if(cluster == null)
		{
			Debug.Log("tile not found " + tile.ToString());
			return false;
		}

		return cluster.GetTiles().Contains(tile);
	}

	public List<GridCell> GetAllTiles()
	{
		List<GridCell> allTiles = new List<GridCell>();
		for(int i = 0; i < Clusters.Length; ++i)
		{
			allTiles.AddRange(Clusters[i].GetTiles());
		}
		return allTiles;
	}

	public void Clear()
	{
		Clusters.Slinq().ForEach(c => c.Clear());
	}
}

public class FogOfWarManager : MonoBehaviour
{
	/// <summary>
	/// Order matters: FogOfWarComponent compares levels numerically, so lower values mean clearer
	/// sight.
	/// </summary>
	public enum FogOfWarLevel
	{
		Sailing = 0,
		Explored = 1,
		Unexplored = 2
	}
	
	public ShipNavigation Ship;
	public SimulationEventManager SimEventManager;
	public VisibilityGraphData GraphData;

	public int TilesContainerRows;
	public int TilesContainerColumns;
	
	private List<GridCell> SailingTiles;
	
	private GameDB gameDB;
	
	private List<FogOfWarComponent> registeredComponents;
	
	private TilesContainer tilesContainer;
	private TilesContainer thisMonthTiles;

	void OnEnable()
	{
		SimEventManager.RegisterTo(OnShipChangedTile, (int)BaseSimulationEventManager.Slot.ShipChangedNode);
		SimEventManager.RegisterTo(OnDateChanged, (int)BaseSimulationEventManager.Slot.DateChanged);
	}
	
	void OnDisable()
	{
		SimEventManager.UnregisterTo(OnShipChangedTile, (int)BaseSimulationEventManager.Slot.ShipChangedNode);
		SimEventManager.UnregisterTo(OnDateChanged, (int)BaseSimulationEventManager.Slot.DateChanged);
	}
	
	void Awake()
	{
		registeredComponents = new List<FogOfWarComponent>();
	}
	
	void OnLevelLoaded()
	{
		gameDB = Singleton<LevelManager>.Instance.gameDB;

		SailingTiles = new List<GridCell>();
		// Restores the saved sight cells; UpdateTiles replaces this list whenever it runs.
		gameDB.FogOfWar.SailingTiles.Slinq().ForEach(n => SailingTiles.Add(GraphData.Grid.GetCellAt(n.Y, n.X)));

		tilesContainer = new TilesContainer();
		tilesContainer.Init(TilesContainerRows, TilesContainerColumns, GraphData.Grid.Columns, GraphData.Grid.Rows);

		gameDB.FogOfWar.ExploredTiles.Slinq().ForEach(n => tilesContainer.AddTile(GraphData.Grid.GetCellAt(n.Y, n.X)));
		
		// A second container with the same layout collects only the cells seen since the last
		// monthly stat.
		thisMonthTiles = new TilesContainer();
		thisMonthTiles.Init(TilesContainerRows, TilesContainerColumns, GraphData.Grid.Columns, GraphData.Grid.Rows);
	}
	
	
	void Start()
	{
		UpdateTiles();

		UpdateComponentsVisibility();
	}
	
	void OnLevelUnloaded()
	{
		UpdateDB();
	}
	
	void OnBeforeGameSaving()
	{
		UpdateDB();
		// Saving also flushes the month's cells to stats and starts a fresh set.
		Singleton<DBUtils>.Instance.Stats.AddFogOfWarStat(thisMonthTiles.GetTilesDB());
		thisMonthTiles.Clear();
	}
	
	void UpdateDB()
	{
		gameDB.FogOfWar.SailingTiles = SailingTiles.Slinq().Select(t => new MapTileDB(t.X, t.Y)).ToList();
		gameDB.FogOfWar.ExploredTiles = tilesContainer.GetTilesDB();
	}
	
	void UpdateTiles()
	{
		// Sight is a box around the ship's cell whose size is the fog radius converted to cells;
		// for example, radius 10 with cell width 2 gives 5.
		List<GridCell> tiles = GraphData.Grid.GetCellsInBox(Ship.CurrentCell, Singleton<DBUtils>.Instance.GetFogOfWarRadius() / GraphData.Grid.CellWidth, Singleton<DBUtils>.Instance.GetFogOfWarRadius() / GraphData.Grid.CellHeight);
		
		tilesContainer.AddTiles(tiles);
		thisMonthTiles.AddTiles(tiles);
		
		// The new box replaces the previous sailing set outright, while both containers only grow.
		SailingTiles = tiles;
	}
	
	public FogOfWarLevel GetLevelFromCells(List<GridCell> tiles)
	{
		// Sailing wins over Explored: any shared cell returns Sailing before explored cells are
		// checked; an empty list falls through to Unexplored.
		for(int s = 0; s < SailingTiles.Count; ++s)
		{
			for(int i = 0; i < tiles.Count; ++i)
			{
				if(tiles[i] == SailingTiles[s])
				{
					return FogOfWarLevel.Sailing;
				}
			}
		}
		
		for(int i = 0; i < tiles.Count; ++i)
		{
			if(tilesContainer.ContainsTile(tiles[i]))
			{
				return FogOfWarLevel.Explored;
			}
		}
		
		return FogOfWarLevel.Unexplored;
	}

	public FogOfWarLevel GetLevelFromCell(GridCell tile)
	{
		for(int s = 0; s < SailingTiles.Count; ++s)
		{
			if(tile == SailingTiles[s])
			{
				return FogOfWarLevel.Sailing;
			}
		}

		if(tilesContainer.ContainsTile(tile))
		{
			return FogOfWarLevel.Explored;
		}
		
		return FogOfWarLevel.Unexplored;
	}

	void UpdateComponentsVisibility()
	{
		for(int i = 0; i < registeredComponents.Count; ++i)
		{
			FogOfWarComponent comp = registeredComponents[i];

			// Inactive components are skipped entirely and keep their last level.
			if(comp.IsActive())
			{
				List<GridCell> tiles = comp.GetTiles();
				FogOfWarManager.FogOfWarLevel curLevel = GetLevelFromCells(tiles);
				// Only a changed level, or a component not yet initialised, is pushed, so
				// unchanged objects cost just their tile and level lookup.
				if(comp.Visibility != curLevel || !comp.Initialized)
				{
					comp.OnChangeVisibility(curLevel);
				}
			}
		}		
	}
	
	void OnShipChangedTile()
	{
		// Ship moves while the simulation is not running reveal no tiles.
		if(SimEventManager.IsRunning())
		{
			UpdateTiles();
		}
	}
	
	void OnDateChanged()
	{
		// Day 1 marks a new month: the collected cells go to stats and collection restarts.
		if(gameDB.CurrentTime.Day == 1)
		{
			Singleton<DBUtils>.Instance.Stats.AddFogOfWarStat(thisMonthTiles.GetTilesDB());
			thisMonthTiles.Clear();
		}
	}

	public void RegisterComponent(FogOfWarComponent comp)
	{
		// Duplicate registrations are ignored, so each component is evaluated once per frame.
		if(!registeredComponents.Contains(comp))
		{
			registeredComponents.Add(comp);
		}
	}

	public void UnregisterComponent (FogOfWarComponent comp)
	{
		registeredComponents.Remove(comp);
	}

	void Update()
	{
		if(SimEventManager.IsRunning())
		{
			UpdateComponentsVisibility();
		}
	}

	void OnDrawGizmosSelected()
	{
		if (SailingTiles == null || tilesContainer == null)
			return;

		Gizmos.color = Color.green;
		foreach (GridCell cell in SailingTiles)
		{
			Vector2[] corners = GraphData.Grid.GetCellCorners (cell);
			for (int i = 0; i < corners.Length; ++i)
			{
				Gizmos.DrawLine (corners [i], corners [(i + 1) % corners.Length]);
			}
		}

		Gizmos.color = Color.yellow;
		// Explored cells already drawn green as sailing are left out of the yellow pass.
		var explored = tilesContainer.GetAllTiles().Slinq().Where(t => !SailingTiles.Contains(t)).ToList();
		foreach (GridCell cell in explored)
		{
			Vector2[] corners = GraphData.Grid.GetCellCorners (cell);
			for (int i = 0; i < corners.Length; ++i)
			{
				Gizmos.DrawLine (corners [i], corners [(i + 1) % corners.Length]);
			}
		}
	}
}
