using System.Collections.Generic;

// The links of one pathfinding node to its neighbours (IPathfinding.adjacencyLists[node.index]).
public class AdjacencyList
{
	public List<Neighbour> neighbours = new List<Neighbour>();
}
