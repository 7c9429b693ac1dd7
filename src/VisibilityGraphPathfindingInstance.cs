using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Pathfinding instance class created so that more than a single thread can process distinct paths on a graph.
// Each worker thread will be assigned one instance of this class.

public class VisibilityGraphPathfindingInstance
{
    /// <summary>
    /// Holds all per-query scratch state, so two threads searching at once need two separate
    /// instances.
    /// </summary>
    public VisibilityGraph Graph;
    public List<int> Open;
    public bool[] NodeInOpen, Closed;
    public float[] F, G;
    public GraphEdge[] Parent;
    public List<GraphEdge> Path;

    public VisibilityGraphPathfindingInstance( VisibilityGraph graph )
    {
        // copy assign graph reference (original building code will only request a single instance be made)
        this.Graph = graph;

        // initialize member variables
        Open = new List<int>(graph.Graph.Nodes.Length+2); // +2 to account for start and end points associated with current graph's query
        // Indexed by node index, with two extra slots for the start and end points attached per
        // query.
        NodeInOpen = new bool[graph.Graph.Nodes.Length + 2];
        Closed = new bool[graph.Graph.Nodes.Length+2];
        F = new float[graph.Graph.Nodes.Length + 2];
        G = new float[graph.Graph.Nodes.Length + 2];
        Parent = new GraphEdge[graph.Graph.Nodes.Length + 2];
        Path = new List<GraphEdge>(graph.Graph.Nodes.Length);
    }

    /// <summary>
    /// Open is kept sorted by descending F, so the last element is the cheapest node. Callers must
    /// ensure Open is not empty.
    /// </summary>
    int PopBestNodeFromOpen()
    {
        int node = Open[Open.Count-1];
        NodeInOpen[node] = false;
        Open.RemoveAt(Open.Count - 1);

        return node;
    }

    /// <summary>
    /// Scans from the cheap end, drops any existing entry for the node, then inserts just after the
    /// first entry with a higher F. Example: F values [9,5,2] with priority 4 become [9,5,4,2].
    /// </summary>
    void PushNodeToOpen( int node, float priority )
    {
        if( NodeInOpen[node] )
        { // remove the existing entry before searching for the new position
            Open.Remove(node);
            NodeInOpen[node] = false;
        }
        for( var i = Open.Count-1; i >= 0; i-- )
        {
            if( F[Open[i]] > priority )
            { // keep orded list - pass the node in open with a HIGHER cost (will pop lower cost nodes first)
                Open.Insert( i + 1, node ); // insert after
                NodeInOpen[node] = true;
                return;
            }
        }

        // Reached when no entry costs more than priority, so the node goes first and is popped
        // last.
        Open.Insert(0,node); // If here, then correct position was either at the start or open is empty
        NodeInOpen[node] = true;
    }

    /// <summary>
    /// Each Parent edge's other vertex is the previous node. This requires an unbroken Parent chain
    /// from EndIndex back to StartIndex.
    /// </summary>
    void GeneratePath()
    {
        // generates graph path by stepping backwards from the end node until it reaches the stary node
        var node = Graph.EndIndex;
        while( node != Graph.StartIndex )
        {
            Path.Add( Parent[node] );
            node = Parent[node].VertexIndex1 == node ? Parent[node].VertexIndex2 : Parent[node].VertexIndex1;
        }

        // reverse back into correct order
        Path.Reverse();
    }

    // Calculates path from start to end index of current graph, and stores in this.Path. Path is empty if no
    // route could be found.
    public void CalculatePath()
    {
        // start by resetting cost, closed and inopen arrays, including start and end nodes
        Utils.FillArray<float>(ref G, int.MaxValue);
        // G starts at int.MaxValue so any real cost beats it. F and Parent are not cleared; they
        // are only overwritten when G improves.
        Utils.FillArray<bool>(ref Closed, false);
        Utils.FillArray<bool>(ref NodeInOpen, false);

        // Push the start node onto the open list
        Open.Clear();
        Open.Add( Graph.StartIndex );

        G[Graph.StartIndex] = 0.0f;
        F[Graph.StartIndex] = Graph.Graph.EstimateDistance( Graph.GetNodeFromIndex( Graph.StartIndex ).Vertex, Graph.GetNodeFromIndex( Graph.EndIndex ).Vertex );

        Path.Clear();

        while( Open.Count > 0 )
        {
            int currentIndex = PopBestNodeFromOpen(); // pop node with least cost from open

            if( currentIndex == -1 ) // safety for empty open
                break;

            // The path is built from the Parent chain at this point, but the loop keeps running
            // until Open empties.
            if( currentIndex == Graph.EndIndex ) // if goal node ready, generate path (parent structure)
            {
                GeneratePath();
            }


            Closed[currentIndex] = true; // mark node as closed

            var current = Graph.GetNodeFromIndex(currentIndex);
            var end = Graph.GetNodeFromIndex( Graph.EndIndex );

            // check if one of the nodes neighbours is connected to the end, and if so - update it
            for( var j = 0; j < end.Neighbours.Count; j++ ) 
            {
                // Only edges whose VertexIndex1 is the current node count as links to the end.
                if( end.Neighbours[j].VertexIndex1 == currentIndex )
                {
                    // calculate new cost, if lower then update
                    float gCost = G[currentIndex] + Graph.Graph.EstimateDistance( current.Vertex, end.Vertex );
                    if( gCost < G[Graph.EndIndex] )
                    {
                        Parent[Graph.EndIndex] = end.Neighbours[j];
                        G[Graph.EndIndex] = gCost;
                        // The end's estimate to itself is added, so F here equals G plus that
                        // estimate.
                        F[Graph.EndIndex] = gCost + Graph.Graph.EstimateDistance( end.Vertex, end.Vertex );
                        PushNodeToOpen(Graph.EndIndex, F[Graph.EndIndex]);
                    }

                    break;
                }
            }

            // loop through all neighbours (Neighbours field contains all edges that intersect current vertex)
            var size = current.Neighbours.Count;
            for( var j = 0; j < size; j++ )
            {
                 // account for broken edges
                if( current.Neighbours[j].VertexIndex1 == -1 )
                    continue;

                // get connected node
                int connectedIndex = current.Neighbours[j].VertexIndex1 == currentIndex ? current.Neighbours[j].VertexIndex2 : current.Neighbours[j].VertexIndex1;
                // Closed nodes are never reopened.
                if (Closed[connectedIndex])
                    continue;

                var connected = Graph.GetNodeFromIndex(connectedIndex);
                float tempG = G[currentIndex] + Graph.Graph.EstimateDistance( current.Vertex, connected.Vertex ); // calculate new temporary cost
                
                if( tempG < G[connectedIndex] )
                {
                    Parent[connectedIndex] = current.Neighbours[j];
                    G[connectedIndex] = tempG;
                    F[connectedIndex] = tempG + Graph.Graph.EstimateDistance(connected.Vertex, end.Vertex);
                    PushNodeToOpen(connectedIndex, F[connectedIndex]);
                }
            }
                
        }
            
    }
}
