/*
 * Serializable record that ties a city, and a safe dock ID, to a graph vertex index.
 */
using System;
using Smooth.Slinq;
using UnityEngine;

[Serializable]
public class CityNode
{
	public int VertexIndex;
	public CityDB.CityID City;
	public int IDSafeDock;
}
