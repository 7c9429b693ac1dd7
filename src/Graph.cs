/*
 * Builds and queries a visibility graph used to navigate around polygon obstacles.
 * CreateGraphFromPolygons keeps the polygons and adds a node for each vertex that IsVertexConcave
 * rejects, flagging nodes outside the bounds. It then calls CreateEdges, which links node pairs
 * that can see each other and stores each edge in both nodes' Neighbours lists. City lookups map a
 * city to a node through CityNodes, and obstacle and line-of-sight tests loop over every polygon.
 */
using System;
using UnityEngine;
using Smooth.Slinq;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class Graph
{
	public Polygon[] Polygons;

	public GraphNode[] Nodes;

	public CityNode[] CityNodes;

	/// <summary>
	/// Returns the node at the first matching entry's VertexIndex, or null. The dock ID is compared
	/// only when the city is CustomSafeDock.
	/// </summary>
	public GraphNode GetGraphCityNode(CityDB.CityID city, int idSafeDock)
	{
		for (int i = 0; i < CityNodes.Length; i++)
		{
			if (CityNodes[i].City == city)
			{
				if (city != CityDB.CityID.CustomSafeDock || CityNodes[i].IDSafeDock == idSafeDock)
				{
					return Nodes[CityNodes[i].VertexIndex];
				}
			}
		}

		return null;
	}

	public CityNode GetCityNode(CityDB.CityID city, int idSafeDock)
	{
		for (int i = 0; i < CityNodes.Length; i++)
		{
			if (CityNodes[i].City == city)
			{
				if (city != CityDB.CityID.CustomSafeDock || CityNodes[i].IDSafeDock == idSafeDock)
				{
					return CityNodes[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Line of sight holds only if no polygon blocks the segment, so with no polygons it is always
	/// true.
	/// </summary>
	public bool IsInLineOfSight(Vector2 start, Vector2 end)
	{
		for (int i = 0; i < Polygons.Length; i++)
		{
			if (!Utils.InLineOfSight(Polygons[i].Vertices, start, end))
			{
				return false;
			}
		}

		return true;
	}

	public bool IsInObstacles(Vector2 pos, bool toleranceOutside)
	{
		Polygon poly;
		return IsInObstacles(pos, toleranceOutside, out poly);
	}

	/// <summary>
	/// Reports the first polygon in array order that contains pos, or sets it to null and returns
	/// false.
	/// </summary>
	public bool IsInObstacles(Vector2 pos, bool toleranceOutside, out Polygon polygon)
	{
		for (int i = 0; i < Polygons.Length; i++)
		{
			if (Utils.InsidePolygon(Polygons[i].Vertices, pos, toleranceOutside))
			{
				polygon = Polygons[i];
				return true;
			}
		}

		polygon = null;
		return false;
	}

	public float EstimateDistance(Vector2 v1, Vector2 v2)
	{
		return Vector2.Distance(v1, v2);
	}

	/// <summary>
	/// Rebuilds every node's Neighbours from scratch. Nodes on different polygons are linked only
	/// if both are CrossPolygon, and out-of-bounds nodes get no edges. One edge object is shared by
	/// both endpoints, with VertexIndex1 less than VertexIndex2.
	/// </summary>
	public void CreateEdges()
	{
		List<GraphEdge> edges = new List<GraphEdge>();
		for (int i = 0; i < Nodes.Length; i++)
		{
			Nodes[i].Neighbours.Clear();
		}

		for (int i = 0; i < Nodes.Length; i++)
		{
			for (int j = i + 1; j < Nodes.Length; j++)
			{
				if (edges.Slinq().FirstOrDefault(e => e.VertexIndex1 == i && e.VertexIndex2 == j) != null)
				{
					continue;
				}

				if (Nodes[i].PolygonIndex != Nodes[j].PolygonIndex && (!Nodes[i].CrossPolygon || !Nodes[j].CrossPolygon))
				{
					continue;
				}

				if (IsInLineOfSight(Nodes[i].Vertex, Nodes[j].Vertex) && !Nodes[i].OutOfBounds && !Nodes[j].OutOfBounds)
				{
					GraphEdge nodesEdge = new GraphEdge();
					nodesEdge.VertexIndex1 = i;
					nodesEdge.VertexIndex2 = j;
					// Weight is the straight-line distance, so nodes at (0,0) and (3,4) get weight
					// 5.
					nodesEdge.Weight = EstimateDistance(Nodes[i].Vertex, Nodes[j].Vertex);

					edges.Add(nodesEdge);

					Nodes[i].Neighbours.Add(nodesEdge);
					Nodes[j].Neighbours.Add(nodesEdge);
				}
			}
		}
	}

	public void CreateGraphFromPolygons(Polygon[] polygons, Rect bounds)
	{
		Polygons = polygons;

		int totalVertices = 0;
		for (int i = 0; i < polygons.Length; i++)
		{
			totalVertices += polygons[i].Vertices.Length;
		}

		// Add vertices to the graph

		List<GraphNode> graphNodes = new List<GraphNode>();

		for (int p = 0; p < polygons.Length; p++)
		{
			for (int v = 0; v < polygons[p].Vertices.Length; v++)
			{
				if (!Utils.IsVertexConcave(polygons[p].Vertices, v))
				{
					GraphNode gNode = new GraphNode();
					gNode.Vertex = polygons[p].Vertices[v];
					gNode.PolygonIndex = p;
					gNode.OutOfBounds = !bounds.Contains(polygons[p].Vertices[v]);

					graphNodes.Add(gNode);
				}
			}
		}

		Nodes = graphNodes.ToArray();

		CreateEdges();
	}

	/// <summary>
	/// Each edge appears twice in the result, once from each endpoint, because CreateEdges adds it
	/// to both nodes.
	/// </summary>
	public List<GraphEdge> GetAllEdges()
	{
		List<GraphEdge> edges = new List<GraphEdge>();

		for (int n = 0; n < Nodes.Length; n++)
		{
			edges.AddRange(Nodes[n].Neighbours);
		}

		return edges;
	}
}
