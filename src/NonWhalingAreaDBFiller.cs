/*
 * Editor helpers run from the context menu. One rebuilds the area list from child objects that
 * carry a NonWhalingAreaItem and snaps each to its grid cell centre. The other copies that list
 * into the game database.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class NonWhalingAreaDBFiller : MonoBehaviour {
	public GameDB gameDB;
	public VisibilityGraphData GraphData;

	public List<NonWhalingArea> areas;

	[ContextMenu("Get Non-Whaling Areas from Child Objects")]
	void GetNonWhalingAreas()
	{
		areas = new List<NonWhalingArea>();

		for (int i = 0; i < this.transform.childCount; i++) {
			Transform child = this.transform.GetChild(i);

			NonWhalingAreaItem areaItem = child.GetComponent<NonWhalingAreaItem>();

			// Skip children without an area item
			if (areaItem == null)
				continue;

			NonWhalingArea area = new NonWhalingArea();

			// Set ID
			area.ID = Utils.GetFirstAvailableInt(areas.Select((a) => a.ID).ToArray());
			area.NewsPostfix = areaItem.NewsPostfix;
			
			// Picking the nearest free point
			GridCell cell = GraphData.Grid.GetCellFromPosition(child.position.x, child.position.y, false);

			if (cell == null)
				continue;
			
			area.Position = GraphData.Grid.GetCellCenter(cell);
			
			areas.Add(area);
		}
	}
	
	[ContextMenu("Put Non-Whaling Areas in DB")]
	void PutNonWhalingAreas()
	{
		gameDB.Modifiers.NonWhalingAreas = new List<NonWhalingArea>(areas);
	}
}
