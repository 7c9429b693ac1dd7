/*
 * Scene-view gizmos for inspecting the graph, each layer turned on by its own toggle. The layers
 * are runtime edges including the query attachments, baked nodes, grid cell types, a sea-cell
 * adjacency view and the baked edges alone. EdgesOfNode limits both edge views to one node index,
 * and -1 shows every edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisibilityGraphDebug : MonoBehaviour
{
    public VisibilityGraphData GraphData;
    public VisibilityGraphPathfinding Pathfinding;
    public bool ShowEdges;
    public bool ShowConvexNodes;
    public bool ShowGrid;
    public bool ShowOldGraph;
    public bool ShowOfflineEdges;
    /// <summary>
    /// The value -1 means no filter. Any other value draws only the edges that touch that node
    /// index.
    /// </summary>
    public int EdgesOfNode = -1;

    void OnDrawGizmos()
    {
        // The runtime instance exists only after VisibilityGraphPathfinding.Init has run, so this
        // layer stays empty until then.
        if(ShowEdges && Pathfinding.Pathfinding != null)
        {
            Gizmos.color = Color.blue;
            List<GraphEdge> edges = Pathfinding.Pathfinding.Graph.GetAllEdges();
            for (int i = 0; i < edges.Count; i++)
            {
                if (EdgesOfNode == -1 || EdgesOfNode == edges[i].VertexIndex1 || EdgesOfNode == edges[i].VertexIndex2)
                {
                    // Indices here can be the start or end attachment, which live outside Nodes,
                    // so they must go through GetNodeFromIndex.
                    Gizmos.DrawLine(Pathfinding.Pathfinding.Graph.GetNodeFromIndex(edges[i].VertexIndex1).Vertex,
                        Pathfinding.Pathfinding.Graph.GetNodeFromIndex(edges[i].VertexIndex2).Vertex);
                }
            }
        }

        if (ShowConvexNodes)
        {
            for (int i = 0; i < GraphData.GraphData.Nodes.Length; i++)
            {
                GraphNode node = GraphData.GraphData.Nodes[i];
                // Gray marks nodes flagged CrossPolygon, and blue marks all other nodes.
                if (node.CrossPolygon)
                    Gizmos.color = Color.gray;
                else
                    Gizmos.color = Color.blue;

                Gizmos.DrawSphere(node.Vertex, 0.1f);
            }
        }

        if(ShowGrid)
        {
            for (int i = 0; i < GraphData.Grid.Cells.Length; i++)
            {
                // Cell colours are blue for sea, green for coast and red for every other type.
                if (GraphData.Grid.Cells[i].CellType == GridCell.GridCellType.Sea)
                    Gizmos.color = Color.blue;
                else if(GraphData.Grid.Cells[i].CellType == GridCell.GridCellType.Coast)
                    Gizmos.color = Color.green;
                else
                    Gizmos.color = Color.red;

                Vector2[] corners = GraphData.Grid.GetCellCorners(GraphData.Grid.Cells[i]);
                for (int j = 0; j < corners.Length; j++)
                {
                    Gizmos.DrawLine(corners[j], corners[(j + 1) % corners.Length]);
                }
            }
        }

        if(ShowOldGraph)
        {
            GridCell cell;
            for (int i = 0; i < GraphData.Grid.Cells.Length; i++)
            {
                cell = GraphData.Grid.Cells[i];
                if (cell.CellType == GridCell.GridCellType.Sea)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawSphere(GraphData.Grid.GetCellCenter(cell), GraphData.Grid.CellWidth * 0.2f);

                    Gizmos.color = Color.red;

                    // Checks only the right, upper and diagonal neighbours, so each pair of
                    // adjacent sea cells is drawn once. With cell (Y=2, X=5) it tests (2,6), (3,5)
                    // and (3,6).
                    for (int j = cell.Y; j < cell.Y + 2; j++)
                    {
                        for (int k = cell.X; k < cell.X + 2; k++)
                        {
                            if (cell.Y == j && cell.X == k)
                                continue;

                            // Indices only grow from the cell's own, so only the upper grid limits
                            // need checking.
                            if (j >= GraphData.Grid.Rows || k >= GraphData.Grid.Columns)
                                continue;

                            if (GraphData.Grid.GetCellAt(j, k).CellType == GridCell.GridCellType.Sea)
                            {
                                Gizmos.DrawLine(GraphData.Grid.GetCellCenter(cell), GraphData.Grid.GetCellCenter(GraphData.Grid.GetCellAt(j, k)));
                            }
                        }
                    }
                }
            }
        }

        if (ShowOfflineEdges)
        {
            Gizmos.color = Color.red;
            // Draws the baked graph on its own. Its indices all fall within Nodes, so they are
            // read directly.
            List<GraphEdge> edges = GraphData.GraphData.GetAllEdges();
            for (int i = 0; i < edges.Count; i++)
            {
                if (EdgesOfNode == -1 || EdgesOfNode == edges[i].VertexIndex1 || EdgesOfNode == edges[i].VertexIndex2)
                {
                    Gizmos.DrawLine(GraphData.GraphData.Nodes[edges[i].VertexIndex1].Vertex,
                        GraphData.GraphData.Nodes[edges[i].VertexIndex2].Vertex);
                }
            }
        }
    }
}
