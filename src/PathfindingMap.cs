using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class PathfindingMap : IPathfinding
{
    public LayerMask TileLayer;
    public LayerMask CityLayer;
    public String TileTag;
    public LayerMask ObstacleLayer;

    public int Columns;
    public int Rows;
    public GameObject BaseTile;

    // bounding box of the map

    public GameObject MapQuad;

    public bool ReplaceOldDataOnGeneration;

    /// <summary>
    /// Get the tile size as a vector2
    /// </summary>
    /// <returns>tile size as vector2</returns>
    public Vector2 GetTileSize() {
        BoxCollider2D bcMapQuad = MapQuad.GetComponent<BoxCollider2D>();
        float mapWidth = bcMapQuad.size.x;
        float mapHeight = bcMapQuad.size.y;
        // Every tile has the same size, set by the map quad's collider size. A 100x50 quad with 20
        // columns and 10 rows gives 5x5 tiles.
        float width = mapWidth/Columns;
        float height = mapHeight/Rows;
        return new Vector2(width, height);
    }

    /// <summary>
    /// Given x and y, gets the tile with that coords
    /// </summary>
    public MapTile GetMapTileFromCoords(int x, int y) {
        // The bounds check only rejects values that are too large, and it compares y against
        // Columns because y holds the column number.
        if (y >= Columns || x >= Rows) {
            return null;
        }
        // The node index is row-major with x as the row and y as the column, matching
        // GenerateData: tile (2,3) on a 10-column map is index 3+2*10 = 23. First throws if no
        // node has that index, for example when x or y is negative.
        var node = nodes.First(n => n.index == (y+x*Columns));
        return node.tile.GetComponent<MapTile>();
    }

    /// <summary>
    /// Returns a list with all the map tiles
    /// </summary>
    public List<MapTile> GetAllMapTiles() {
        return nodes.Select(n => n.tile.GetComponent<MapTile>()).ToList();
    }

    /// <summary>
    /// A pathfinding map node
    /// </summary>
    public class NodeMap : Node
    {
        public NodeMap(GameObject t, int ind)
            : base(t, ind) {

        }

        /// <summary>
        /// Check if a tile is walkable
        /// </summary>
        public bool IsWalkable() {
            MapTile mapTile = tile.GetComponent<MapTile>();
            return (mapTile.type == MapTile.TileType.Walkable || mapTile.type == MapTile.TileType.Hybrid);
        }

        public bool IsHybrid() {
            MapTile mapTile = tile.GetComponent<MapTile>();
            return mapTile.type == MapTile.TileType.Hybrid;
        }

        /// <summary>
        /// set the tile walkable
        /// </summary>
        /// <param name="tileType">type of the tile to set</param>
        public void SetWalkable(MapTile.TileType tileType) {
            MapTile mapTile = tile.GetComponent<MapTile>();
            mapTile.type = tileType;
        }

        /// <summary>
        /// Get the coordinates from the map tile that holds this node
        /// </summary>
        /// <param name="x">output x coordinate</param>
        /// <param name="y">output y coordinate</param>
        public void GetCoords(out int x, out int y) {
            MapTile mapTile = tile.GetComponent<MapTile>();
            mapTile.GetCoords(out x, out y);
        }
    }

    [ContextMenu("Generate Pathfinding Data")]
    private void GenerateData() {
        float startTime = Time.realtimeSinceStartup;

        // destroy old tiles if needed
        if (ReplaceOldDataOnGeneration) {
            var oldTiles = GameObject.FindGameObjectsWithTag(TileTag);
            foreach (var tile in oldTiles) {
                DestroyImmediate(tile);
            }
        }

        // alloc or clear arrays
        Utils.ClearOrCreateArray(ref nodes, Rows * Columns);
        Utils.ClearOrCreateArray(ref adjacencyLists, Rows * Columns);

        // necessary digit count
        int rowsDigitCount = Utils.GetDigitCount(Rows - 1);
        int columnsDigitCount = Utils.GetDigitCount(Columns - 1);

        // config variables
        BoxCollider2D bcMapQuad = MapQuad.GetComponent<BoxCollider2D>();
        float mapWidth = bcMapQuad.size.x;
        float mapHeight = bcMapQuad.size.y;

        float mapLeft = MapQuad.transform.position.x - mapWidth * 0.5f;
        float mapTop = MapQuad.transform.position.y + mapHeight * 0.5f;

        float width = mapWidth / Columns;
        float height = mapHeight / Rows;

        // Tile centres start half a tile in from the top-left corner. Rows go down in world y and
        // columns go right in world x.
        float startTileX = mapLeft + width * 0.5f;
        float startTileY = mapTop - height * 0.5f;

        // generate tiles
        for (int i = 0; i < Rows; i++) {
            for (int j = 0; j < Columns; j++) {
                GameObject tile = (GameObject)Instantiate(BaseTile);

                // compute position of tile
                Vector2 pos = new Vector2(startTileX + width * j, startTileY - height * i);
                tile.transform.position = pos;

                // resize tile
                BoxCollider2D bcTile = tile.GetComponent<BoxCollider2D>();
                bcTile.size = new Vector2(width, height);

                // set tile coordinates
                MapTile mapTile = tile.GetComponent<MapTile>();
                // x is the row and y is the column. The node index below and GetMapTileFromCoords
                // both depend on this ordering.
                mapTile.x = i;
                mapTile.y = j;

                // change tile's settings
                tile.name = "tile_" + Utils.FillIntInDigits(i, rowsDigitCount) + "_" + Utils.FillIntInDigits(j, columnsDigitCount);
                tile.transform.parent = MapQuad.transform;
                tile.SetActive(true);
                tile.tag = TileTag;
                tile.layer = TileLayer.ToIndex();

                // generate node
                nodes[j + i * Columns] = new NodeMap(tile, j + i * Columns);
                adjacencyLists[j + i * Columns] = new AdjacencyList();
            }
        }

        // make tiles walkable if they don't have obstacle colliders
        foreach (NodeMap node in nodes) {
            // count number of obstacle colliders
            int count = 0;
            // ckecking middle
            if (Physics2D.OverlapPoint(node.tile.transform.position, ObstacleLayer.value) != null) {
                count++;
            }
            // checking limits
            if (Physics2D.OverlapPoint(node.GetTopLeft(), ObstacleLayer.value) != null) {
                count++;
            }
            if(Physics2D.OverlapPoint(node.GetTopRight(), ObstacleLayer.value) != null) {
                count++;
            }
            if(Physics2D.OverlapPoint(node.GetBottomLeft(), ObstacleLayer.value) != null) {
                count++;
            }
            if(Physics2D.OverlapPoint(node.GetBottomRight(), ObstacleLayer.value) != null) {
                count++;
            }

            // Check if tile is walkable, non-walkable or a mix
            if (count == 0) {
                node.SetWalkable(MapTile.TileType.Walkable);
            } else if (count == 5) {
                node.SetWalkable(MapTile.TileType.NonWalkable);
            } else {
                node.SetWalkable(MapTile.TileType.Hybrid);
            }
        }

        // Neighbours must be built after every tile type is set, because the adjacency tests read
        // the walkable and hybrid state.
        GenerateNeighbours();
        
        Debug.Log("Pathfinding Generation time: " + (Time.realtimeSinceStartup - startTime) + " seconds");
    }

    [ContextMenu("Generate Neighbours Data")]
    private void GenerateNeighbours() {
        foreach (NodeMap start in nodes) {
            int cols1, rows1;
            start.GetCoords(out cols1, out rows1);

            foreach (NodeMap end in nodes) {

                bool alreadyHasLink = start == end || HasNeighbour(start, end);
                if (alreadyHasLink) {
                    continue;
                }

                int cols2, rows2;
                end.GetCoords(out cols2, out rows2);
                int colDif = Math.Abs(cols1 - cols2);
                int rowDif = Math.Abs(rows1 - rows2);

                if (colDif <= 1 && rowDif <= 1 && AreNodesAdjacent(start, end)) {
                    adjacencyLists[start.index].neighbours.Add(new Neighbour(end));
                    adjacencyLists[end.index].neighbours.Add(new Neighbour(start));
                }
            }
        }
    }

    private bool AreNodesAdjacent(NodeMap start, NodeMap end) {
        // A link is kept when at least one end is walkable, so a blocked tile can still be linked
        // to a walkable one.
        if (!start.IsWalkable() && !end.IsWalkable()) {
            return false;
        }
        // Two mixed tiles are linked only if some line between their non-shared corners misses
        // every obstacle.
        if (start.IsHybrid() && end.IsHybrid() && !AreTilesCrossable(start, end)) {
            return false;
        }

        return true;
    }

    private bool AreTilesCrossable(Node start, Node end) {
        MapTile ts = start.tile.GetComponent<MapTile>();
        MapTile te = end.tile.GetComponent<MapTile>();

        int colStart, rowStart;
        ts.GetCoords(out colStart, out rowStart);

        int colEnd, rowEnd;
        te.GetCoords(out colEnd, out rowEnd);

        // get points list for both nodes
        List<Vector2> startPointsIn = start.GetPointsList();
        List<Vector2> endPointsIn = end.GetPointsList();

        // get only the different corners!
        for (int i = 0; i < startPointsIn.Count; ) {

            // find
            int index = 0;
            bool found = false;
            for (; index < endPointsIn.Count; index++) {
                if (Vector2.SqrMagnitude(startPointsIn[i] - endPointsIn[index]) < epsilon) {

                    startPointsIn.RemoveAt(i);
                    endPointsIn.RemoveAt(index);
                    found = true;
                    break;
                }
            }

            if (!found) {
                i++;
            }
        }

        for (int i = 0; i < startPointsIn.Count; i++) {
            for (int j = 0; j < endPointsIn.Count; j++) {
                // Returns on the first clear line, so a single unobstructed corner-to-corner line
                // is enough to call the tiles crossable.
                if (Physics2D.Linecast(startPointsIn[i], endPointsIn[j], ObstacleLayer.value).collider == null) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Estimate distance between two nodes as specified in interface
    /// </summary>
    /// <param name="start">node start</param>
    /// <param name="end">node end</param>
    /// <returns>straight line distance</returns>
    protected override float EstimateDistance(Node start, Node end) {
        MapTile ts = start.tile.GetComponent<MapTile>();
        MapTile te = end.tile.GetComponent<MapTile>();

        // A target that is not walkable returns float.MaxValue, which makes any search steer away
        // from it.
        if (!te.IsWalkable()) {
            return float.MaxValue;
        }

        int colStart, rowStart;
        ts.GetCoords(out colStart, out rowStart);

        int colEnd, rowEnd;
        te.GetCoords(out colEnd, out rowEnd);

        // The result is the square root of the Manhattan grid distance, not the Euclidean
        // distance. A (3,4) offset gives √7 ≈ 2.65, not 5.
        return Mathf.Sqrt(Mathf.Abs(colStart - colEnd) + Mathf.Abs(rowStart - rowEnd));
    }

    /// <summary>
    /// Removes intermediate nodes that can be reached in a straight line. Three parallel rays,
    /// spaced by thickness on either side, check that the whole ship width is clear of obstacles.
    /// </summary>
    public NavPath SmoothPath(Neighbour[] path, Vector2 startPt, Vector2 lastPt, float thickness) {
        int len = path.Length;

        // marks the path nodes that will be removed
        var pathRemove = new bool[len];
        Utils.FillArray(ref pathRemove, false);

        // i = -1 means the cast starts from startPt instead of a path node.
        for (int i = -1; i < path.Length - 2; ) {
            Vector2 casterPos = i == -1 ? startPt : (Vector2)path[i].node.tile.transform.position;
            int j = i + 1;

            bool existsObstacle = false;
            // The last path node is never removed; at j == path.Length - 1 the cast is made
            // towards lastPt instead of that node.
            for (; (j < path.Length); j++) {
                Vector2 nextPos = j == path.Length - 1 ? lastPt : (Vector2)path[j].node.tile.transform.position;
                
                // Build vec and perpVec for the 3 rays we wil cast
                Vector2 offsetDir = nextPos - casterPos;
                var perp = ExtensionMethods.Perp(offsetDir);
                Vector2 offsetLeft = casterPos + perp * thickness;
                Vector2 offsetRight = casterPos - perp * thickness;

                // Keep original magnitude around to see if the rays hit something
                float distance = ExtensionMethods.Unitize(offsetDir);

                // raycasts
                if (!Physics2D.Raycast(casterPos, offsetDir, distance, ObstacleLayer.value) && !Physics2D.Raycast(offsetLeft, offsetDir, distance, ObstacleLayer.value) && !Physics2D.Raycast(offsetRight, offsetDir, distance, ObstacleLayer.value)) {
                    if (j - 1 > i) {
                        len--;
                        pathRemove[j - 1] = true;
                    }
                } else {
                    existsObstacle = true;
                }

                if (existsObstacle) {
                    break;
                }
            }
            // The next cast starts from the last visible node, or from the blocking node when it
            // is adjacent, so every removed run sits between two kept nodes.
            i = (existsObstacle && j - 1 > i) ? j - 1 : j;
        }

        // generate path to return
        var pSmoothed = new Neighbour[len];
        int index = 0;
        for (int i = 0; i < path.Length; i++) {
            if (!pathRemove[i]) {
                pSmoothed[index++] = new Neighbour(path[i]);
            }
        }

        // The final direction points from the last kept node to lastPt. If the path is empty, it
        // points from startPt to lastPt instead.
        Vector2 dir = Vector2.zero;
        if (pSmoothed.Length > 0) {
            dir = lastPt - (Vector2)pSmoothed[pSmoothed.Length - 1].node.tile.transform.position;
        }
        else {
            dir = lastPt - startPt;
        }

        NavPath navPath = new NavPath(pSmoothed, startPt, dir);
        return navPath;
    }
}
