/*
 * Scene component that holds one pathfinding instance over the baked graph and turns its results
 * into point lists. A GetPath call attaches the endpoints through the matching AttachPoints
 * overload, then calls CalculatePath on the instance. The resulting edge chain is converted into
 * positions in lastPath. Init must run, through Awake or an explicit call, before any query.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Controls pathfinding on a Visibility graph
// Acts as a pathfinding manager 

public class VisibilityGraphPathfinding : MonoBehaviour
{
    public VisibilityGraphPathfindingInstance Pathfinding;

    public VisibilityGraphData GraphData;

    // stored generated path for current query - stored in parent manager since no point making one instance per pathfinding instance
    List<Vector2> lastPath;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // create pathfinding instance from prebuilt graph
        var graph = new VisibilityGraph(GraphData.GraphData);
        // The VisibilityGraph wraps the asset's Graph itself, so queries read the baked data and
        // add only their two attachment nodes.
        Pathfinding = new VisibilityGraphPathfindingInstance( graph );

        // Pre-sizes the list to the node count, so a path through every node fits without
        // regrowing.
        this.lastPath = new List<Vector2>(GraphData.GraphData.Nodes.Length);
    }

    // sets pathfinding query
    public void SetEndPoints(Vector2 start, Vector2 end, bool forceOnEnd)
    {
        Pathfinding.Graph.AttachPoints(start, end, forceOnEnd, GraphData.Grid);
    }

    public void SetEndPoints(Vector2 start, CityDB.CityID startCity, int startSafeDock, Vector2 end, bool forceOnEnd)
    {
        Pathfinding.Graph.AttachPoints(start, startCity, startSafeDock, end, forceOnEnd, GraphData.Grid);
    }

    public void SetEndPoints(Vector2 start, Vector2 end, CityDB.CityID endCity, int endSafeDock)
    {
        Pathfinding.Graph.AttachPoints(start, end, endCity, endSafeDock, GraphData.Grid);
    }

    public void SetEndPoints(Vector2 start, CityDB.CityID startCity, int startSafeDock, Vector2 end, CityDB.CityID endCity, int endSafeDock)
    {
        Pathfinding.Graph.AttachPoints(start, startCity, startSafeDock, end, endCity, endSafeDock, GraphData.Grid);
    }

    // finds path and stores it as the last path
    void CalculatePath()
    {
        Pathfinding.CalculatePath();

        // generate last path
        this.lastPath.Clear();
        // An empty edge list leaves lastPath empty, and callers get an empty list back.
        if (Pathfinding.Path.Count > 0)
        {
            // add start position
            this.lastPath.Add(Pathfinding.Graph.GetNodeFromIndex(Pathfinding.Graph.StartIndex).Vertex);
            var index = Pathfinding.Graph.StartIndex;
            
            for (int p = 0; p < Pathfinding.Path.Count; p++ )
            {
                // Each edge leads from the current index to its other endpoint, so the edges must
                // be ordered from the start. For example, S is StartIndex, and the edges (S,7)
                // then (7,E) give S to 7 to E.
                index = ( index == Pathfinding.Path[p].VertexIndex1 ? Pathfinding.Path[p].VertexIndex2 : Pathfinding.Path[p].VertexIndex1 );
                this.lastPath.Add(Pathfinding.Graph.GetNodeFromIndex(index).Vertex);
            }
        }
    }

    /// <summary>
    /// Returns the shared lastPath list itself. The next GetPath call clears it, so callers that
    /// keep a path must copy it.
    /// </summary>
    public List<Vector2> GetPath(Vector2 start, Vector2 end, bool forceOnEnd)
    {
        this.SetEndPoints(start, end, forceOnEnd);
        this.CalculatePath();
        return this.lastPath;
    }

    /// <summary>
    /// startCityID is passed on as the start city's safe dock id.
    /// </summary>
    public List<Vector2> GetPath(Vector2 start, CityDB.CityID startCity, int startCityID, Vector2 end, bool forceOnEnd)
    {
        this.SetEndPoints(start, startCity, startCityID, end, forceOnEnd);
        this.CalculatePath();
        return this.lastPath;
    }

    public List<Vector2> GetPath(Vector2 start, Vector2 end, CityDB.CityID endCity, int endCityID )
    {
        this.SetEndPoints(start, end, endCity, endCityID);
        this.CalculatePath();
        return this.lastPath;
    }

    /// <summary>
    /// endCityID defaults to 0 and is used as the end city's safe dock id.
    /// </summary>
    public List<Vector2> GetPath(Vector2 start, CityDB.CityID startCity, int startCityID, Vector2 end, CityDB.CityID endCity, int endCityID = 0)
    {
        this.SetEndPoints(start, startCity,startCityID, end, endCity, endCityID);
        this.CalculatePath();
        return this.lastPath;
    }
}
