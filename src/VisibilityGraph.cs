/*
 * Lets a single query attach a start node and an end node to a prebuilt Graph without growing its
 * node array. These two nodes take indices Nodes.Length and Nodes.Length + 1, and GetNodeFromIndex
 * maps those indices back to them. A GraphAttachment links its node in one of two ways. It either
 * uses the precomputed visible-node list of the grid cell under the point, or it copies the edges
 * of a city's graph node. A direct start-to-end edge is added when the two points see each other.
 * The attachment nodes are reused, so every AttachPoints call replaces the previous query.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the single temporary node used for one end of a query. Each Create call clears the node's
/// old neighbours first.
/// </summary>
public class GraphAttachment
{
    public GraphNode Node;

    public GraphAttachment()
    {
        Node = new GraphNode();
    }

    /// <summary>
    /// When forceNeighbours is set and the cell offers no visible nodes, the method falls back to
    /// the nearest obstacle polygon. In that fallback, edge weights are measured from the closest
    /// boundary point, not from newNodePoint, so the leg between the point and the boundary adds no
    /// cost.
    /// </summary>
    public void CreateAttachmentGrid(GridMap gridMap, Graph graph, Vector2 newNodePoint, int newNodeIndex, bool forceNeighbours)
    {
        Node.Neighbours.Clear();
        Node.Vertex = newNodePoint;
        // When the point lies outside the grid, the method returns with the node's neighbours
        // already cleared, even if forceNeighbours is set.
        GridCell cell = gridMap.GetCellFromPosition(newNodePoint.x, newNodePoint.y, false);
        if (cell == null)
            return;

        // Each node the cell lists as visible becomes a neighbour, weighted by the graph's
        // estimate of the distance from the new point.
        for (int j = 0; j < cell.VisibleNodes.Length; j++)
        {
            Node.AddNeighbour(cell.VisibleNodes[j], newNodeIndex, graph.EstimateDistance(newNodePoint, graph.Nodes[cell.VisibleNodes[j]].Vertex));
        }

        if (forceNeighbours && Node.Neighbours.Count == 0)
        {
            Polygon insidePoly;
            // The point lies inside an obstacle, so the method snaps to the nearest point on that
            // obstacle's outline. It then links to the polygon's in-bounds vertices that can see
            // that point.
            if(graph.IsInObstacles(newNodePoint, true, out insidePoly))
            {
                Vector2 closestPoint = Utils.ClosestPointToPolygon(insidePoly.Vertices, newNodePoint);
                // IndexOf compares references, so insidePoly must be the same object that
                // graph.Polygons holds.
                int polyIndex = System.Array.IndexOf(graph.Polygons, insidePoly);
                for (int i = 0; i < graph.Nodes.Length; i++)
                {
                    if (graph.Nodes[i].PolygonIndex == polyIndex && graph.IsInLineOfSight(graph.Nodes[i].Vertex, closestPoint) && !graph.Nodes[i].OutOfBounds)
                    {
                        Node.AddNeighbour(i, newNodeIndex, graph.EstimateDistance(closestPoint, graph.Nodes[i].Vertex));
                    }
                }

                // No vertex of the polygon sees the snapped point, so the method links to the
                // single vertex closest to it, whatever its visibility.
                if (Node.Neighbours.Count == 0)
                {
                    float minDist = float.MaxValue;
                    int closestVertex = -1;
                    for (int i = 0; i < graph.Nodes.Length; i++)
                    {
                        if (graph.Nodes[i].PolygonIndex != polyIndex)
                            continue;

                        float dist = (graph.Nodes[i].Vertex - closestPoint).sqrMagnitude;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestVertex = i;
                        }
                    }

                    Node.AddNeighbour(closestVertex, newNodeIndex, graph.EstimateDistance(closestPoint, graph.Nodes[closestVertex].Vertex));
                }
            }
            else
            {
                // The point is in open space but sees no nodes, so the method searches every
                // polygon for the outline point nearest to it.
                float minDist = float.MaxValue;
                Vector2 closestPoint = Utils.CreateInvalidVector2();
                int polyIndex = int.MaxValue;
                for (int i = 0; i < graph.Polygons.Length; i++)
                {
                    Vector2 polyClosestPoint = Utils.ClosestPointToPolygon(graph.Polygons[i].Vertices, newNodePoint);
                    float dist = (polyClosestPoint - newNodePoint).sqrMagnitude;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        closestPoint = polyClosestPoint;
                        polyIndex = i;
                    }
                }

                // polyIndex stays int.MaxValue only when Polygons is empty.
                if (polyIndex != int.MaxValue)
                {
                    for (int i = 0; i < graph.Nodes.Length; i++)
                    {
                        if (graph.Nodes[i].PolygonIndex == polyIndex && graph.IsInLineOfSight(graph.Nodes[i].Vertex, closestPoint) && !graph.Nodes[i].OutOfBounds)
                        {
                            Node.AddNeighbour(i, newNodeIndex, graph.EstimateDistance(closestPoint, graph.Nodes[i].Vertex));
                        }
                    }
                }

                // Same last resort as the inside case: link to the vertex of the chosen polygon
                // that is nearest the snapped point.
                if (Node.Neighbours.Count == 0)
                {
                    minDist = float.MaxValue;
                    int closestVertex = -1;
                    for (int i = 0; i < graph.Nodes.Length; i++)
                    {
                        if (graph.Nodes[i].PolygonIndex != polyIndex)
                            continue;

                        float dist = (graph.Nodes[i].Vertex - closestPoint).sqrMagnitude;

                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestVertex = i;
                        }
                    }

                    Node.AddNeighbour(closestVertex, newNodeIndex, graph.EstimateDistance(closestPoint, graph.Nodes[closestVertex].Vertex));
                }
            }
        }
    }

    /// <summary>
    /// Treats newNodePoint as standing at the city's vertex. Each edge of that vertex is copied
    /// with its weight, and the new node links to the edge's far endpoint.
    /// </summary>
    public void CreateCityAttachment(CityDB.CityID city, int idSafeDock, Vector2 newNodePoint, Graph graph, int newNodeIndex)
    {
        Node.Neighbours.Clear();
        CityNode cityNode = graph.GetCityNode(city, idSafeDock);
        GraphNode targetNode = graph.Nodes[cityNode.VertexIndex];
        Node.Vertex = newNodePoint;
        for (int i = 0; i < targetNode.Neighbours.Count; i++)
        {
            // An edge can store the city vertex in either slot, so the method takes whichever
            // index is not the city's.
            if (targetNode.Neighbours[i].VertexIndex1 == cityNode.VertexIndex)
            {
                Node.AddNeighbour(targetNode.Neighbours[i].VertexIndex2, newNodeIndex, targetNode.Neighbours[i].Weight);
            }
            else if (targetNode.Neighbours[i].VertexIndex2 == cityNode.VertexIndex)
            {
                Node.AddNeighbour(targetNode.Neighbours[i].VertexIndex1, newNodeIndex, targetNode.Neighbours[i].Weight);
            }
        }
    }
}

/// <summary>
/// Wraps a shared Graph with the two per-query attachment nodes.
/// </summary>
public class VisibilityGraph
{
    public Graph Graph;
    public GraphAttachment StartSubGraph;
    public GraphAttachment EndSubGraph;

    public VisibilityGraph(Graph graph)
    {
        Graph = graph;
        StartSubGraph = new GraphAttachment();
        EndSubGraph = new GraphAttachment();
    }

    /// <summary>
    /// Both indices lie just past the baked nodes, so they never clash with a real node index.
    /// </summary>
    public int StartIndex { get { return Graph.Nodes.Length; } }
    public int EndIndex { get { return Graph.Nodes.Length + 1; } }

    /// <summary>
    /// The start is always forced to get neighbours. The end is forced only when forceOnEnd is set.
    /// </summary>
    public void AttachPoints(Vector2 start, Vector2 end, bool forceOnEnd, GridMap gridMap)
    {
        StartSubGraph.CreateAttachmentGrid(gridMap, Graph, start, Graph.Nodes.Length, true);
        EndSubGraph.CreateAttachmentGrid(gridMap, Graph, end, Graph.Nodes.Length + 1, forceOnEnd);

        // The direct start-to-end edge is stored on the start node. It is added only if the end
        // node has at least one neighbour and the segment is unobstructed.
        if (EndSubGraph.Node.Neighbours.Count > 0)
        {
            if (Graph.IsInLineOfSight(start, end))
            {
                StartSubGraph.Node.AddNeighbour(StartIndex, EndIndex, Graph.EstimateDistance(start, end));
            }
        }
    }

    /// <summary>
    /// Same as the point-to-point case, except that the start copies the edges of the given city's
    /// node.
    /// </summary>
    public void AttachPoints(Vector2 start, CityDB.CityID startCity, int startSafeDock, Vector2 end, bool forceOnEnd, GridMap gridMap)
    {
        StartSubGraph.CreateCityAttachment(startCity, startSafeDock, start, Graph, Graph.Nodes.Length);
        EndSubGraph.CreateAttachmentGrid(gridMap, Graph, end, Graph.Nodes.Length + 1, forceOnEnd);

        if (EndSubGraph.Node.Neighbours.Count > 0 && EndSubGraph.Node.Neighbours.Count > 0)
            if (Graph.IsInLineOfSight(start, end))
            {
                StartSubGraph.Node.AddNeighbour(StartIndex, EndIndex, Graph.EstimateDistance(start, end));
            }
    }

    /// <summary>
    /// The end copies the city's edges, and the start is attached through the grid with forced
    /// neighbours.
    /// </summary>
    public void AttachPoints(Vector2 start, Vector2 end, CityDB.CityID endCity, int endSafeDock, GridMap gridMap)
    {
        StartSubGraph.CreateAttachmentGrid(gridMap, Graph, start, Graph.Nodes.Length, true);
        EndSubGraph.CreateCityAttachment(endCity, endSafeDock, end, Graph, Graph.Nodes.Length + 1);

        if (EndSubGraph.Node.Neighbours.Count > 0 && EndSubGraph.Node.Neighbours.Count > 0)
        {
            if (Graph.IsInLineOfSight(start, end))
            {
                StartSubGraph.Node.AddNeighbour(StartIndex, EndIndex, Graph.EstimateDistance(start, end));
            }
        }
    }

    /// <summary>
    /// Both ends take their neighbours from city nodes, so no grid lookup happens and gridMap is
    /// not used.
    /// </summary>
    public void AttachPoints(Vector2 start, CityDB.CityID startCity, int startSafeDock, Vector2 end, CityDB.CityID endCity, int endSafeDock, GridMap gridMap)
    {
        StartSubGraph.CreateCityAttachment(startCity, startSafeDock, start, Graph, Graph.Nodes.Length);
        EndSubGraph.CreateCityAttachment(endCity, endSafeDock, end, Graph, Graph.Nodes.Length + 1);

        if (EndSubGraph.Node.Neighbours.Count > 0)
        {
            if (Graph.IsInLineOfSight(start, end))
            {
                StartSubGraph.Node.AddNeighbour(StartIndex, EndIndex, Graph.EstimateDistance(start, end));
            }
        }
    }

    /// <summary>
    /// Any index above Nodes.Length returns the end node. For example, with 100 baked nodes, 99 is
    /// a real node, 100 is the start and 101 is the end.
    /// </summary>
    public GraphNode GetNodeFromIndex(int index)
    {
        if (index < Graph.Nodes.Length)
            return Graph.Nodes[index];
        else if (index == Graph.Nodes.Length)
            return StartSubGraph.Node;
        else
            return EndSubGraph.Node;
    }

    /// <summary>
    /// Gathers the baked graph's edges together with both attachments' edges, mainly for debug
    /// drawing.
    /// </summary>
    public List<GraphEdge> GetAllEdges()
    {
        List<GraphEdge> edges = new List<GraphEdge>();
        for (int i = 0; i < Graph.Nodes.Length; i++)
        {
            edges.AddRange(Graph.Nodes[i].Neighbours);
        }

        edges.AddRange(StartSubGraph.Node.Neighbours);
        edges.AddRange(EndSubGraph.Node.Neighbours);

        // Drops any edge whose first index is -1 before the list is returned.
        edges.RemoveAll((e) => { return e.VertexIndex1 == -1; });

        return edges;
    }
}
