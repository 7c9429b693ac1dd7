/*
 * Editor context-menu commands that bake the visibility graph into the assigned
 * VisibilityGraphData asset and inspect the result. A full bake builds a graph from the obstacle
 * collider and then rebuilds the grid from it. The other commands redo only one of those steps or
 * log statistics.
 */
using UnityEngine;
using System.Linq;

public class VisibilityGraphDataHandler : MonoBehaviour
{
    public VisibilityGraphData GraphData;
    public PolygonCollider2D Obstacles;

    [ContextMenu("Generate Visibility Graph")]
    void GenerateGraph()
    {
        Polygon[] polygons = Polygon.GetPolygonsFromCollider(Obstacles);
        Graph graph = new Graph();
        // Builds a fresh graph from the collider's polygons and passes the grid's bounds to the
        // build.
        graph.CreateGraphFromPolygons(polygons, GraphData.Grid.Bounds);
        GraphData.GraphData = graph;
        // The grid is rebuilt after the new graph is assigned, because CreateFromGraph reads the
        // graph it is given.
        GraphData.Grid.CreateFromGraph(GraphData.GraphData);
    }

    [ContextMenu("Generate Visibility Graph - Use current nodes")]
    void GenerateGraphUseNodes()
    {
        // Recomputes edges over the existing node set without rebuilding nodes or the grid.
        GraphData.GraphData.CreateEdges();
    }

    [ContextMenu("Generate Visibility Graph - Reset Visibility Cache")]
    void ResetVisibilityCache()
    {
        // Rebuilds only the grid, and with it the per-cell visible-node data, from the current
        // graph.
        GraphData.Grid.CreateFromGraph(GraphData.GraphData);
    }

    [ContextMenu("Count Special Nodes")]
    void CountSpecialNodes()
    {
        int specialNodesCount = GraphData.GraphData.Nodes.Count((n) => { return n.CrossPolygon; });

        Debug.Log("Special Nodes: " + specialNodesCount);
    }


    [ContextMenu("Check for duplicate edges")]
    void CheckEdgeDuplicates()
    {
        GraphNode node;
        for (int i = 0; i < GraphData.GraphData.Nodes.Length; i++)
        {
            node = GraphData.GraphData.Nodes[i];
            for (int j = 0; j < node.Neighbours.Count; j++)
            {
                // Compares every pair of edges on a node, quadratic in its neighbour count. An
                // edge (a,b) does not match (b,a), and three copies of one edge log three pairs.
                for (int k = (j + 1); k < node.Neighbours.Count; k++)
                {
                    if(node.Neighbours[j].VertexIndex1 == node.Neighbours[k].VertexIndex1 && node.Neighbours[j].VertexIndex2 == node.Neighbours[k].VertexIndex2)
                    {
                        Debug.Log("Duplicate edge found: " + node.Neighbours[j].VertexIndex1 + " " + node.Neighbours[j].VertexIndex2);
                    }
                }
            }
        }
    }
}
