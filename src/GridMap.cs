/*
 * Splits a rectangular map area into a Rows by Columns grid of cells, stored row-major in Cells at
 * index Y * Columns + X. CreateFromGraph sorts each cell into sea, coast or land by testing its
 * four corners and its centre against the graph's obstacle polygons. It also records which graph
 * nodes can be seen from the cell's centre. The query methods turn world positions into cells,
 * turn cells into centres and corners, and collect cells by radius, by box or by crossing a
 * segment. Cell width and height are recomputed from Bounds on every access, so Bounds, Rows and
 * Columns must be set before CreateFromGraph runs.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class GridCell
{
	public int X;
	public int Y;
	public GridCellType CellType;
	public int[] VisibleNodes;

	public enum GridCellType
	{
		Sea,
		Coast,
		Land
	}

	/// <summary>
	/// Only Land cells block movement; Coast cells count as walkable.
	/// </summary>
	public bool IsWalkable()
	{
		return CellType != GridCellType.Land;
	}

	public MapTileDB ToMapTileDB()
	{
		return new MapTileDB()
		{
			X = X,
			Y = Y
		};
	}
}

[Serializable]
public class GridMap
{
	public GridCell[] Cells;
	public Rect Bounds;
	public int Rows;
	public int Columns;

	/// <summary>
	/// Example: Bounds 100 units wide with 20 columns gives cells 5 units wide.
	/// </summary>
	public float CellWidth { get { return (Bounds.size.x / Columns); } }
	public float CellHeight { get { return (Bounds.size.y / Rows); } }

	public Vector2 GetCellSize()
	{
		return new Vector2(CellWidth, CellHeight);
	}

	/// <summary>
	/// r is the row (Y) and c is the column (X). No range check is done.
	/// </summary>
	public GridCell GetCellAt(int r, int c)
	{
		return Cells[r * Columns + c];
	}

	public GridCell GetCellFromMapTile(MapTileDB mapTile)
	{
		return Cells[mapTile.Y * Columns + mapTile.X];
	}

	public bool IsPositionInside(float x, float y)
	{
		return Bounds.Contains(new Vector2(x, y));
	}

	public void ClampToBounds(ref float x, ref float y)
	{
		x = Mathf.Clamp(x, Bounds.xMin, Bounds.xMax);
		y = Mathf.Clamp(y, Bounds.yMin, Bounds.yMax);
	}

	/// <summary>
	/// Without clamp, a point outside Bounds gives null. With clamp, it snaps to the nearest edge
	/// cell.
	/// </summary>
	public GridCell GetCellFromPosition(float x, float y, bool clamp = false)
	{
		if (!clamp && !IsPositionInside(x, y))
		{
			return null;
		}

		ClampToBounds(ref x, ref y);

		int row = Mathf.FloorToInt(((y - Bounds.yMin) / Bounds.size.y) * Rows);
		int col = Mathf.FloorToInt(((x - Bounds.xMin) / Bounds.size.x) * Columns);

		// Min keeps a point lying exactly on xMax or yMax inside the last column or row. Example:
		// Bounds from 0 to 100 with 10 rows puts y = 100 at row 10, which is lowered to 9.
		row = Mathf.Min(row, Rows - 1);
		col = Mathf.Min(col, Columns - 1);

		return GetCellAt(row, col);
	}

	public Vector2 GetCellCenter(GridCell cell)
	{
		float x = Bounds.xMin + ((cell.X + 0.5f) * CellWidth);
		float y = Bounds.yMin + ((cell.Y + 0.5f) * CellHeight);

		return new Vector2(x, y);
	}

	/// <summary>
	/// The corners go (xMin,yMin), (xMax,yMin), (xMax,yMax), (xMin,yMax), so consecutive pairs form
	/// the cell's four sides as GetCellsCrossingLine walks them.
	/// </summary>
	public Vector2[] GetCellCorners(GridCell cell)
	{
		// Avoiding calling X * (CellWidth)
		float cw = CellWidth;
		float ch = CellHeight;
		Vector2[] corners = new Vector2[4];

		corners[0] = new Vector2(Bounds.xMin + (cw * cell.X), Bounds.yMin + (ch * cell.Y));
		corners[1] = new Vector2(Bounds.xMin + (cw * (cell.X + 1)), Bounds.yMin + (ch * cell.Y));
		corners[2] = new Vector2(Bounds.xMin + (cw * (cell.X + 1)), Bounds.yMin + (ch * (cell.Y + 1)));
		corners[3] = new Vector2(Bounds.xMin + (cw * cell.X), Bounds.yMin + (ch * (cell.Y + 1)));

		return corners;
	}

	/// <summary>
	/// Returns the same four corners plus the centre at index 4, which CreateFromGraph uses for its
	/// visibility test.
	/// </summary>
	public Vector2[] GetCellPoints(GridCell cell) // Include middle point
	{
		// Avoiding calling X * (CellWidth)
		float cw = CellWidth;
		float ch = CellHeight;
		Vector2[] points = new Vector2[5];

		points[0] = new Vector2(Bounds.xMin + (cw * cell.X), Bounds.yMin + (ch * cell.Y));
		points[1] = new Vector2(Bounds.xMin + (cw * (cell.X + 1)), Bounds.yMin + (ch * cell.Y));
		points[2] = new Vector2(Bounds.xMin + (cw * (cell.X + 1)), Bounds.yMin + (ch * (cell.Y + 1)));
		points[3] = new Vector2(Bounds.xMin + (cw * cell.X), Bounds.yMin + (ch * (cell.Y + 1)));
		points[4] = GetCellCenter(cell);

		return points;
	}

	/// <summary>
	/// Radius is measured in cells, not world units. The loop scans a square of side
	/// 2*ceil(radius)+1 and keeps cells whose squared offset is strictly below radius squared.
	/// Example: radius 1 keeps only the centre cell, because its neighbours sit at squared distance
	/// 1.
	/// </summary>
	public List<GridCell> GetCellsInRadius(GridCell cell, float radius)
	{
		int rin = Mathf.CeilToInt(radius);
		float r2 = radius * radius;

		List<GridCell> selected = new List<GridCell>(rin * rin * 4);

		int iMin = cell.Y - rin;
		int iMax = cell.Y + rin;
		int jMin = cell.X - rin;
		int jMax = cell.X + rin;

		for (int i = iMin; i <= iMax; i++)
		{
			if (i < 0 || i >= Rows)
			{
				continue;
			}
			for (int j = jMin; j <= jMax; j++)
			{
				if (j < 0 || j >= Columns)
				{
					continue;
				}

				float d = ((i - cell.Y) * (i - cell.Y)) + ((j - cell.X) * (j - cell.X));

				if (d < r2)
				{
					selected.Add(GetCellAt(i, j));
				}
			}
		}

		return selected;
	}

	/// <summary>
	/// Width and height are in cells, and the half-extent is rounded up. Example: width 3 gives 2
	/// cells on each side, a span of 5 columns. Cells that fall off the grid are skipped.
	/// </summary>
	public List<GridCell> GetCellsInBox(GridCell cell, float width, float height)
	{
		int widthInCells = Mathf.CeilToInt(width * 0.5f);
		int heightInCells = Mathf.CeilToInt(height * 0.5f);

		List<GridCell> selected = new List<GridCell>(widthInCells * heightInCells * 4);

		int iMin = cell.Y - heightInCells;
		int iMax = cell.Y + heightInCells;
		int jMin = cell.X - widthInCells;
		int jMax = cell.X + widthInCells;

		for (int i = iMin; i <= iMax; i++)
		{
			if (i < 0 || i >= Rows)
			{
				continue;
			}
			for (int j = jMin; j <= jMax; j++)
			{
				if (j < 0 || j >= Columns)
				{
					continue;
				}

				selected.Add(GetCellAt(i, j));
			}
		}

		return selected;
	}

	/// <summary>
	/// Clamps the segment's bounding box to the grid, then tests each cell's four sides against the
	/// segment.
	/// </summary>
	public List<GridCell> GetCellsCrossingLine(Vector2 v1, Vector2 v2)
	{
		float xMin = Mathf.Min(v1.x, v2.x);
		float yMin = Mathf.Min(v1.y, v2.y);

		float xMax = Mathf.Max(v1.x, v2.x);
		float yMax = Mathf.Max(v1.y, v2.y);

		// We calculate the cells at the extremes of the box defined by the vector
		GridCell extremeTopLeft = GetCellFromPosition(xMin, yMin, true);
		GridCell extremeBottomRight = GetCellFromPosition(xMax, yMax, true);

		// We check all cells in between to see which ones intersect the vector
		List<GridCell> result = new List<GridCell>((extremeBottomRight.X - extremeTopLeft.X) * (extremeBottomRight.Y - extremeTopLeft.Y));
		for (int i = extremeTopLeft.Y; i <= extremeBottomRight.Y; i++)
		{
			for (int j = extremeTopLeft.X; j <= extremeBottomRight.X; j++)
			{
				GridCell cell = GetCellAt(i, j);

				Vector2[] cornerPoints = GetCellCorners(cell);

				for (int p = 0; p < cornerPoints.Length; p++)
				{
					if (Utils.LineSegmentsCross(cornerPoints[p], cornerPoints[(p + 1) % cornerPoints.Length], v1, v2))
					{
						// A cell is added once for each of its sides the segment crosses, so it
						// can appear more than once.
						result.Add(cell);
					}
				}
			}
		}

		return result;
	}

	public void CreateFromGraph(Graph graph)
	{
		Cells = new GridCell[Rows * Columns];

		for (int i = 0; i < Rows; i++)
		{
			for (int j = 0; j < Columns; j++)
			{
				GridCell cell = new GridCell();

				cell.X = j;
				cell.Y = i;

				Vector2[] points = GetCellPoints(cell);

				bool[] pointsInside = new bool[points.Length];
				// A point counts as inside if any polygon contains it (with outside tolerance).
				// Points already marked inside are not tested again.
				for (int p = 0; p < graph.Polygons.Length; p++)
				{
					for (int j2 = 0; j2 < points.Length; j2++)
					{
						if (pointsInside[j2])
						{
							continue;
						}

						if (Utils.InsidePolygon(graph.Polygons[p].Vertices, points[j2], true))
						{
							pointsInside[j2] = true;
						}
					}
				}

				// Example: 0 of 5 points inside gives Sea, all 5 gives Land, and 2 gives Coast.
				int numPointsInside = pointsInside.Count(p => p);
				if (numPointsInside == 0)
				{
					cell.CellType = GridCell.GridCellType.Sea;
				}
				else if (numPointsInside == points.Length)
				{
					cell.CellType = GridCell.GridCellType.Land;
				}
				else
				{
					cell.CellType = GridCell.GridCellType.Coast;
				}

				List<int> visibleNodes = new List<int>();

				// Tests every node from the centre point, which costs Rows * Columns * node-count
				// line-of-sight checks.
				for (int q = 0; q < graph.Nodes.Length; q++)
				{
					if (graph.IsInLineOfSight(points[4], graph.Nodes[q].Vertex))
					{
						visibleNodes.Add(q);
					}
				}

				cell.VisibleNodes = visibleNodes.ToArray();

				Cells[i * Columns + j] = cell;
			}
		}
	}
}
