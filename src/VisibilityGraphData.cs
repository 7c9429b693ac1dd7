/*
 * A ScriptableObject asset that stores the baked visibility graph, its grid and the layer masks
 * used with them. Both lookups search the graph's city nodes by a linear scan.
 */
using static CityDB;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Visibility Graph")]
public class VisibilityGraphData : ScriptableObject
{
    public Graph GraphData;
    public GridMap Grid;
    public LayerMask CityLayer;
    public LayerMask ObstacleLayer;
    public LayerMask MapLayer;
    public float MaxDistanceFromCity = 0.15f;

    /// <summary>
    /// minDist is returned as a squared distance. When no city node qualifies, the result is null
    /// and minDist stays float.MaxValue.
    /// </summary>
    public CityNode GetCloserCityNode(Vector2 pos, List<int> safeDockIDs, out float minDist)
    {
        float dist;
        minDist = float.MaxValue;
        CityNode closerCity = null;
        for (int i = 0; i < GraphData.CityNodes.Length; i++)
        {
            // A custom safe dock counts only when its id is in safeDockIDs. Other cities always
            // count, so the list is read only for custom docks.
            if (GraphData.CityNodes[i].City == CityID.CustomSafeDock 
                && !safeDockIDs.Contains(GraphData.CityNodes[i].IDSafeDock))
                continue;

            dist = Vector2.SqrMagnitude(pos - GraphData.Nodes[GraphData.CityNodes[i].VertexIndex].Vertex);

            if (dist < minDist)
            {
                closerCity = GraphData.CityNodes[i];
                minDist = dist;
            }
        }

        return closerCity;
    }

    public Vector2 GetCityPosition(CityID city, int safeDockID = -1)
    {
        // A regular city matches on its id alone. A CustomSafeDock node must also match
        // safeDockID, and with the default of -1 none does.
        CityNode targetNode = GraphData.CityNodes.FirstOrDefault((n) => { return n.City == city && (n.City != CityDB.CityID.CustomSafeDock || safeDockID == n.IDSafeDock); });
        // Returns the invalid-vector marker instead of throwing when no node matches.
        if (targetNode == null)
            return Utils.CreateInvalidVector2();

        return GraphData.Nodes[targetNode.VertexIndex].Vertex;
    }
}
