/*
 * Serializable weighted edge between two node indices. The default constructor and Invalidate set
 * both indices to -1, which marks the edge as unset.
 */
using System;
using UnityEngine;

[Serializable]
public class GraphEdge
{
	public int VertexIndex1;
	public int VertexIndex2;
	public float Weight;

	public GraphEdge()
	{
		VertexIndex1 = -1;
		VertexIndex2 = -1;
	}

	public GraphEdge(int v1, int v2, float w)
	{
		VertexIndex1 = v1;
		VertexIndex2 = v2;
		Weight = w;
	}

	public void Invalidate()
	{
		VertexIndex1 = -1;
		VertexIndex2 = -1;
	}

	public void Set(int v1, int v2, float w)
	{
		VertexIndex1 = v1;
		VertexIndex2 = v2;
		Weight = w;
	}
}
