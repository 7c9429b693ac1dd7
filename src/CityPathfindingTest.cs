/*
 * Editor check that routes a path between the two chosen cities and marks the sea grid cells that
 * path crosses. Test is run from the component's context menu and fills path and pathCells.
 * OnDrawGizmosSelected then draws them, so nothing appears until Test has run and the object is
 * selected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CityPathfindingTest : MonoBehaviour
{
    public CityDB.CityID SrcCity;
    public CityDB.CityID DestCity;
    public VisibilityGraphPathfinding Pathfinding;

    List<GridCell> pathCells;
    List<Vector2> path;

    [ContextMenu("Test City Pathfinding")]
    void Test()
    {
        // Overwrites any inspector-assigned reference with the first VisibilityGraphPathfinding
        // found in the scene.
        Pathfinding = FindObjectOfType<VisibilityGraphPathfinding>();
        CityComponent[] cityComponents = FindObjectsOfType<CityComponent>();
        // First throws when no CityComponent in the scene carries the requested city, so both
        // cities must exist in the scene.
        Vector2 srcPos = cityComponents.First((c) => { return c.City == SrcCity; }).transform.position;
        Vector2 destPos = cityComponents.First((c) => { return c.City == DestCity; }).transform.position;

        // Both cities use safe dock id 0. The returned list belongs to the pathfinder, and its
        // next GetPath call clears and refills it.
        path = Pathfinding.GetPath(srcPos, SrcCity, 0, destPos, DestCity, 0);
        pathCells = new List<GridCell>();
        // A path of n points has n-1 segments, and each segment adds the grid cells it crosses.
        for (int i = 0; i < (path.Count - 1); i++)
        {
            pathCells.AddRange(Singleton<DBUtils>.Instance.GraphData.Grid.GetCellsCrossingLine(path[i], path[i + 1]));
        }

        // Keeps only sea cells and drops repeats, because a cell at the joint of two segments is
        // returned by both.
        pathCells = pathCells.Where((c) => { return c.CellType == GridCell.GridCellType.Sea; }).Distinct().ToList();
    }

    void OnDrawGizmosSelected()
    {
        if (pathCells != null)
        {
            Gizmos.color = Color.green;
            foreach (GridCell cell in pathCells)
            {
                Vector2[] corners = Pathfinding.GraphData.Grid.GetCellCorners(cell);
                for (int j = 0; j < corners.Length; j++)
                {
                    // The modulo links the last corner back to the first, which closes each cell
                    // outline.
                    Gizmos.DrawLine(corners[j], corners[(j + 1) % corners.Length]);
                }
            }

            Gizmos.color = Color.yellow;
            for (int i = 0; i < path.Count - 1; i++)
            {
                Gizmos.DrawLine(path[i], path[i + 1]);
            }
        }
    }
}
