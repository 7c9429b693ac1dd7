/*
 * Editor context-menu tool that rebuilds SeaAreasManager.Areas from the scene's SeaAreaComponent
 * colliders. For each area type in SeaCollidersZOrder, it takes the first matching scene component
 * and collects every non-land grid cell whose centre lies inside that component's collider.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using System.Collections.Generic;

public class SeaAreasFiller : MonoBehaviour
{
	public SeaAreasManager SeaAreas;
	public VisibilityGraphData GraphData;

	[ContextMenu("Fill areas info")]
	void FillInfo()
	{
		SeaAreas.Areas = new List<AreaNavigationInfo>();

		List<SeaAreasDB.SeaAreaType> areasZOrder = new List<SeaAreasDB.SeaAreaType>(SeaAreas.SeaCollidersZOrder);

		SeaAreaComponent[] sceneAreas = FindObjectsOfType<SeaAreaComponent>();

		List<GridCell> notAssigned = GraphData.Grid.Cells.ToList();
		notAssigned.RemoveAll(t => t.CellType == GridCell.GridCellType.Land);

		foreach (SeaAreasDB.SeaAreaType curArea in areasZOrder)
		{
			// First() throws if no scene component has this area type.
			SeaAreaComponent area = sceneAreas.Where(c => c.SeaArea == curArea).First();
			Collider2D curAreaCollider = area.GetComponent<Collider2D>();

			// Cells are not removed from later areas, so a cell under overlapping colliders goes
			// into each of them. GetSeaAreaOnCell then picks the earliest area in list order.
			List<GridCell> areaCells = GraphData.Grid.Cells.Where
				(
					c =>
						curAreaCollider.OverlapPoint(GraphData.Grid.GetCellCenter(c)) &&
						c.CellType != GridCell.GridCellType.Land
				).ToList();

			AreaNavigationInfo newArea = new AreaNavigationInfo();
			newArea.SeaArea = area.SeaArea;
			newArea.Cells = areaCells;

			notAssigned.RemoveAll(t => newArea.Cells.Contains(t));

			SeaAreas.Areas.Add(newArea);
		}
	}
}

/// <summary>
/// Pairs a sea area type with the grid cells assigned to it.
/// </summary>
[Serializable]
public class AreaNavigationInfo
{
	public SeaAreasDB.SeaAreaType SeaArea;
	public List<GridCell> Cells;
}
