using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class IPathfinding : MonoBehaviour {

	public enum Direction { Up = 0, Down, Left, Right, DIR_COUNT };

	protected const float epsilon = 0.05f;

	[HideInInspector]
	public Node[] nodes;
	[HideInInspector]
	public AdjacencyList[] adjacencyLists;

	protected abstract float EstimateDistance(Node start, Node end);

	protected int IndexOf(GameObject tile) {
		for (int i = 0; i < nodes.Length; i++) {
			if (tile == nodes[i].tile) return i;
		}
		return -1;
	}

	public bool HasNeighbour(Node src, Node dst) {
		AdjacencyList al = (AdjacencyList)adjacencyLists[src.index];
		foreach (Neighbour nei in al.neighbours) {
			if (nei.node == dst) {
				return true;
			}
		}
		return false;
	}

	public Neighbour GetNeighbour(Node src, Node dst) {
		AdjacencyList al = (AdjacencyList)adjacencyLists[src.index];
		foreach (Neighbour nei in al.neighbours) {
			if (nei.node == dst) {
				return nei;
			}
		}
		return null;
	}

	public List<Neighbour> GetNeighbours(Node n) {
		AdjacencyList al = adjacencyLists[n.index];
		return al.neighbours;
	}

	/// <summary>
	/// Linear scan for the smallest f score. Returns -1 only when the open list is empty or every f
	/// is float.MaxValue.
	/// </summary>
	protected int PopLowestFNodeFromOpenSet(ref List<int> open, ref float[] f) {
		float cost = float.MaxValue;
		int index = -1;
		foreach (int i in open) {
			if (f[i] < cost) {
				cost = f[i];
				index = i;
			}
		}
		open.Remove(index);
		return index;
	}

	/// <summary>
	/// Walks parent links back from endIndex to startIndex. Every parent on that walk must be set,
	/// or parent[] yields -1 and the nodes lookup fails.
	/// </summary>
	protected void GeneratePath(out Neighbour[] path, ref int[] parent,
			int startIndex, int endIndex) {
		List<Neighbour> lPath = new List<Neighbour>();
		// use the parent array to build the long path (invert the path)
		for (int pitNode = endIndex; pitNode != startIndex;
				pitNode = parent[pitNode]) {
			Node node = nodes[pitNode];
			Node nextNode = nodes[parent[pitNode]];
			lPath.Add(GetNeighbour(nextNode, node));
		}

		// invert the path (parent path)
		path = new Neighbour[lPath.Count];
		// Links are gathered from end to start, so they are reversed to run from start to end.
		lPath.Reverse();
		path = lPath.ToArray();
	}

	/*
		will fill path with the neighbour links between the start and
		end tiles - if no path is found path is null
	*/
	public void CalculatePath(GameObject start, GameObject end, out Neighbour[] path) {
		float[] f = new float[nodes.Length];
		// the movement cost to move from the starting point to a given square
		// on the grid, following the path generated to get there
		float[] g = new float[nodes.Length];
		// Unvisited nodes get a g score of int.MaxValue, converted to a float, so any real path
		// cost compares as lower.
		Utils.FillArray<float>(ref g, int.MaxValue);
		bool[] closed = new bool[nodes.Length];
		Utils.FillArray<bool>(ref closed, false);
		// array to save the node that was used to visit the current node
		int[] parent = new int[nodes.Length];
		Utils.FillArray<int>(ref parent, -1);

		// need only for A*
		List<int> open = new List<int>();

		// IndexOf returns -1 for a tile not in nodes, and the lookups below then index out of
		// range, so both tiles must be graph nodes.
		int startIndex = IndexOf(start);
		int endIndex = IndexOf(end);
		open.Add(startIndex);
		g[startIndex] = 0;
		f[startIndex] = EstimateDistance(nodes[startIndex], nodes[endIndex]);

		while (open.Count > 0) {
			int index = PopLowestFNodeFromOpenSet(ref open, ref f);
			if (index == -1) break;

			// Stops as soon as the goal leaves the open list. When start equals end, the path is
			// an empty array, not null.
			if (nodes[index].tile == end) {
				GeneratePath(out path, ref parent, startIndex, index);
				return;
			}

			closed[index] = true;
			Node currentNode = nodes[index];
			foreach (Neighbour nei in GetNeighbours(currentNode)) {
				int neigh = nei.node.index;
				if (closed[neigh]) continue; // already visited

				// The g score is the shortest distance from start to current node.
				// We need to check if the path we have arrived at this neighbor is
				// the shortest one we have seen yet.
				float gScore = g[index] + EstimateDistance(currentNode, nodes[neigh]);
				bool flag = open.Contains(neigh);
				// A node not yet opened always takes this route. An open node is re-parented only
				// when the new g is strictly lower.
				if (!flag || gScore < g[neigh]) {
					parent[neigh] = index;
					g[neigh] = gScore;
					f[neigh] = gScore + EstimateDistance(nodes[neigh], nodes[endIndex]);
					if (!flag) {
						open.Add(neigh);
					}
				}
			}
		}

		// start 'and' node are not in the same 'world'
		path = null;
	}
}
