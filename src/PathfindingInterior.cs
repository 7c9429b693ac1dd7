/*
 * Builds a walking graph over the tiles of a ship interior and supplies a distance estimate to the
 * pathfinding base class. Start collects the Ship's tagged children into nodes, each with a
 * parallel adjacency list. CalculateNeighbours then compares every pair of tiles by position and
 * collider size. It links side-by-side tiles as plain walks and links tiles across ladders
 * according to each tile's LadderType. Every link is added to both tiles' lists with opposite
 * directions. EstimateDistance measures Manhattan distance in tile-sized units.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathfindingInterior : IPathfinding
{
    [System.Serializable]
    public class NeighbourInterior : Neighbour
    {
        public Direction dir;
        public bool useLadder;

        public NeighbourInterior(Node n, Direction d, bool l) : base(n)
        {
            dir = d;
            useLadder = l;
        }
    }

    public GameObject Ship;
    public string tilesTagName;

    void Start()
    {
        if(Ship != null)
        {
            List<GameObject> tiles = new List<GameObject>();
            // Only direct children of Ship are visited, and their order here fixes each node's
            // index, which nodes and adjacencyLists share.
            foreach (Transform t in Ship.transform)
            {
                if(t.gameObject.tag == tilesTagName)
                {
                    tiles.Add(t.gameObject);
                }
            }

            Utils.ClearOrCreateArray<Node>(ref nodes, tiles.Count);
            Utils.ClearOrCreateArray<AdjacencyList>(ref adjacencyLists, tiles.Count);
            for (int i = 0; i < tiles.Count; ++i)
            {
                nodes[i] = new Node(tiles[i], i);
                adjacencyLists[i] = new AdjacencyList();
            }

            CalculateNeighbours();
        }
    }

    void CalculateNeighbours()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            Node n = nodes[i];
            AdjacencyList l = adjacencyLists[i];
            // The ladder rules below read only tile i's TileBehaviour, but the pair is visited
            // again as (j, i) unless already linked, so tile j's ladder also gets its turn.
            var tilemat = n.tile.GetComponent<TileBehaviour>();
            float x = n.tile.transform.position.x;
            float y = n.tile.transform.position.y;
            float wx = n.tile.GetComponent<BoxCollider2D>().size.x;
            float wy = n.tile.GetComponent<BoxCollider2D>().size.y;

            for (int j = 0; j < nodes.Length; j++)
            {
                if (i == j)
                {
                    continue;
                }

                Node n2 = nodes[j];

                // Each link is written to both lists at once, so skipping pairs that HasNeighbour
                // already reports keeps the later visit from the other side from adding a
                // duplicate.
                if(HasNeighbour(n, n2))
                {
                    continue;
                }

                AdjacencyList l2 = adjacencyLists[j];
                float x2 = n2.tile.transform.position.x;
                float y2 = n2.tile.transform.position.y;
                float wx2 = n2.tile.GetComponent<BoxCollider2D>().size.x;
                float wy2 = n2.tile.GetComponent<BoxCollider2D>().size.y;

                // Tiles at the same height count as adjacent when their centres are closer than
                // 0.75 of their summed widths. Two 1-wide tiles 1 apart link (limit 1.5), but not
                // when they are 2 apart, where a third tile would sit between them.
                if(Mathf.Abs(y - y2) < epsilon)
                {
                    //Horizontal
                    if((x2 - x) < (wx + wx2) * 0.75f && (x2 - x) > 0)
                    {
                        l.neighbours.Add(new NeighbourInterior(n2, Direction.Right, false));
                        l2.neighbours.Add(new NeighbourInterior(n, Direction.Left, false));
                    }
                    else if ((x - x2) < (wx + wx2) * 0.75f && (x - x2) > 0)
                    {
                        l.neighbours.Add(new NeighbourInterior(n2, Direction.Left, false));
                        l2.neighbours.Add(new NeighbourInterior(n, Direction.Right, false));
                    }
                }
                else
                {
                    //Vertical

                    if(tilemat.Ladder == TileBehaviour.LadderType.Left)
                    {
                        // A side ladder links to a tile on that side whose height differs by more
                        // than epsilon but by less than half of this tile's height.
                        if(Mathf.Abs(y - y2) < wy * 0.5f && (x - x2) > 0 && (x - x2) < (wx + wx2) * 0.75f)
                        {
                            l.neighbours.Add(new NeighbourInterior(n2, Direction.Left, true));
                            l2.neighbours.Add(new NeighbourInterior(n, Direction.Right, true));
                        }
                    }
                    else if (tilemat.Ladder == TileBehaviour.LadderType.Right)
                    {
                        if (Mathf.Abs(y - y2) < wy * 0.5f && (x2 - x) > 0 && (x2 - x) < (wx + wx2) * 0.75f)
                        {
                            l.neighbours.Add(new NeighbourInterior(n2, Direction.Right, true));
                            l2.neighbours.Add(new NeighbourInterior(n, Direction.Left, true));
                        }
                    }
                    else if(tilemat.Ladder == TileBehaviour.LadderType.Up)
                    {
                        // An Up ladder links only to a tile directly above, at the same x within
                        // epsilon. With 1-high tiles the limit is 1.5, so the tile at y + 1 links
                        // and gets the matching Down link back.
                        if(Mathf.Abs(x - x2) < epsilon && (y2 - y) > 0 && (y2 - y) < (wy + wy2) * 0.75f)
                        {
                            l.neighbours.Add(new NeighbourInterior(n2, Direction.Up, true));
                            l2.neighbours.Add(new NeighbourInterior(n, Direction.Down, true));
                        }
                    }
                }
            }
        }
    }

    protected override float EstimateDistance(Node start, Node end)
    {
        var startTile = start.tile;
        var endTile = end.tile;
        float x0 = startTile.transform.position.x;
        float y0 = startTile.transform.position.y;
        float wx0 = startTile.GetComponent<BoxCollider2D>().size.x;
        float wy0 = startTile.GetComponent<BoxCollider2D>().size.y;

        float x1 = endTile.transform.position.x;
        float y1 = endTile.transform.position.y;
        float wx1 = endTile.GetComponent<BoxCollider2D>().size.x;
        float wy1 = endTile.GetComponent<BoxCollider2D>().size.y;

        // Distances are divided by the average of the two tiles' sizes, so they count tiles rather
        // than world units. From (0,0) to (3,2) with 1x1 tiles the result is 3 + 2 = 5; for 2-wide
        // tiles 4 apart, dx is 2.
        float cx = (wx0 + wx1) * 0.5f;
        float cy = (wy0 + wy1) * 0.5f;

        float dx = Mathf.Abs(x1 - x0) / cx;
        float dy = Mathf.Abs(y1 - y0) / cy;

        //Manhattan distance, because we can't walk in diagonal (only taking into account tile positions)
        return dx + dy;
    }
}
