/*
 * Graph vertex that holds its position, its owning polygon index, its bounds and cross-polygon
 * flags, and its incident edges.
 */
using System;
using UnityEngine;
using Smooth.Slinq;
using System.Collections.Generic;

[Serializable]
public class GraphNode
{
	public Vector2 Vertex;

	public List<GraphEdge> Neighbours;

	public int PolygonIndex;

	public bool OutOfBounds;

	public bool CrossPolygon;

	public GraphNode()
	{
		Neighbours = new List<GraphEdge>();
	}

	/// <summary>
	/// Copies the other node's fields and rebuilds Neighbours with new GraphEdge objects. An edge
	/// that the other node shared with a second node becomes a separate copy here.
	/// </summary>
	public void FromAnotherNode(GraphNode otherNode)
	{
		Neighbours.Clear();

		Vertex = otherNode.Vertex;
		PolygonIndex = otherNode.PolygonIndex;
		OutOfBounds = otherNode.OutOfBounds;
		CrossPolygon = otherNode.CrossPolygon;

		for (int i = 0; i < otherNode.Neighbours.Count; i++)
		{
			AddNeighbour(otherNode.Neighbours[i].VertexIndex1, otherNode.Neighbours[i].VertexIndex2, otherNode.Neighbours[i].Weight);
		}
	}

	public void AddNeighbour(int v1, int v2, float w)
	{
		Neighbours.Add(new GraphEdge(v1, v2, w));
	}
}
