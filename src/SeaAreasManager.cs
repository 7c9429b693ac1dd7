/*
 * Holds the sea areas and their grid cells. It reports which area a cell belongs to and picks sea
 * cells from the areas. SeaAreasFiller fills Areas in the order given by SeaCollidersZOrder.
 */
using System;
using System.Xml.Serialization;
using Smooth.Slinq;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class SeaAreasManager : MonoBehaviour
{
	public List<SeaAreasDB.SeaAreaType> SeaCollidersZOrder;

	public List<AreaNavigationInfo> Areas;

	/// <summary>
	/// Cells are matched by X and Y rather than by reference, and when several areas contain the
	/// cell the first one in Areas wins. If no area contains it, isOnSeaArea is false and
	/// ChukchiSea is returned only as a default value.
	/// </summary>
	public SeaAreasDB.SeaAreaType GetSeaAreaOnCell(GridCell cell, out bool isOnSeaArea)
	{
		List<AreaNavigationInfo> areasInCell =
			Areas.Slinq().Where(a => a.Cells.FirstOrDefault(c => c.X == cell.X && c.Y == cell.Y) != default(GridCell)).ToList();
			
		if (areasInCell.Count > 0)
		{
			isOnSeaArea = true;
			return areasInCell[0].SeaArea;
		}

		isOnSeaArea = false;
		return SeaAreasDB.SeaAreaType.ChukchiSea;
	}

	public List<GridCell> GetSeaCells()
	{
		List<GridCell> seaTiles = new List<GridCell>();

		// Coast cells are excluded; only cells of type Sea are collected.
		Areas.ForEach(a => seaTiles.AddRange(a.Cells.Slinq().Where(t => t.CellType == GridCell.GridCellType.Sea).ToList()) );

		return seaTiles;
	}

	/// <summary>
	/// Picks a random area, then a random Sea cell inside it, so coast cells are never chosen.
	/// GetSeaAreasWithoutSeaTiles lists the areas where that list would be empty.
	/// </summary>
	public GridCell GetRandomSeaTile()
	{
		AreaNavigationInfo area = Utils.GetRandomListElement(Areas);

		return Utils.GetRandomListElement(area.Cells.Slinq().Where(t => t.CellType == GridCell.GridCellType.Sea).ToList());
	}

	[ContextMenu("Print Sea Areas without sea tiles")]
	void GetSeaAreasWithoutSeaTiles()
	{
		foreach (var area in Areas)
		{
			if (area.Cells.Count(c => c.CellType == GridCell.GridCellType.Sea) == 0)
			{
				Debug.Log("Area " + area.SeaArea.ToString() + " is without sea cells");
			}
		}
	}
}
