/*
 * Wraps a tile GameObject and an index. Equality and hashing depend only on the tile, and the
 * geometry helpers derive the tile's corners and edge midpoints from its BoxCollider2D.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Node
{
	public GameObject tile;
	public int index = 0;
	public Node(GameObject t, int ind)
	{
		tile = t;
		index = ind;
	}

	public override string ToString()
	{
		return tile.ToString();
	}

	public override bool Equals(object obj)
	{
		// The index is ignored, so two nodes with the same tile but different indexes are equal.
		Node o = obj as Node;
		if(!ReferenceEquals(o, null))
			return tile.Equals(o.tile);
		return false ; 
	}

	public override int GetHashCode ()
	{
		// Hashes the tile, matching Equals, so equal nodes share a hash code.
		return ReferenceEquals(tile, null) ? 0 : tile.GetHashCode ();
	}

	public Vector2 GetTopLeft()
	{
		BoxCollider2D boxCollider = tile.GetComponent<BoxCollider2D>();
		// Corners use the transform position plus or minus half of boxCollider.size. For example,
		// a tile at (4,2) with size (1,1) has its top-left corner at (3.5,2.5).
		float x = (tile.transform.position.x - boxCollider.size.x * 0.5f);
		float y = (tile.transform.position.y + boxCollider.size.y * 0.5f);
		return new Vector2(x,y);
	}

	public Vector2 GetTopRight()
	{
		BoxCollider2D boxCollider = tile.GetComponent<BoxCollider2D>();
		float x = (tile.transform.position.x + boxCollider.size.x * 0.5f);
		float y = (tile.transform.position.y + boxCollider.size.y * 0.5f);
		return new Vector2(x,y);
	}
	public Vector2 GetBottomLeft()
	{
		BoxCollider2D boxCollider = tile.GetComponent<BoxCollider2D>();
		float x = (tile.transform.position.x - boxCollider.size.x * 0.5f);
		float y = (tile.transform.position.y - boxCollider.size.y * 0.5f);
		return new Vector2(x,y);
	}

	public Vector2 GetBottomRight()
	{
		BoxCollider2D boxCollider = tile.GetComponent<BoxCollider2D>();
		float x = (tile.transform.position.x + boxCollider.size.x * 0.5f);
		float y = (tile.transform.position.y - boxCollider.size.y * 0.5f);
		return new Vector2(x,y);
	}

    public List<Vector2> GetPointsList()
    {
        // The order is the four corners (top-left, top-right, bottom-left, bottom-right), then the
        // midpoints of the top, right, bottom and left edges.
        List<Vector2> points = new List<Vector2>() { GetTopLeft(), GetTopRight(), GetBottomLeft(), GetBottomRight(), (GetTopLeft() + GetTopRight()) * 0.5f, (GetTopRight() + GetBottomRight()) * 0.5f, (GetBottomRight() + GetBottomLeft()) * 0.5f, (GetBottomLeft() + GetTopLeft()) * 0.5f};
        return points;
    }

	public static bool operator ==(Node n1, Node n2)
	{
		if (ReferenceEquals(n1, n2)) return true;
		if (ReferenceEquals(n1, null) || ReferenceEquals(n2, null)) return false;
		// Uses UnityEngine.Object's == on the tiles, which treats a destroyed tile as equal to
		// null.
		return n1.tile == n2.tile;
	}

	public static bool operator !=(Node n1, Node n2)
	{
		return !(n1 == n2);
	}
}
