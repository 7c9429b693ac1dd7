/*
 * A serializable set of polygon vertices, built from a PolygonCollider2D with one Polygon for each
 * collider path.
 */
using UnityEngine;

[System.Serializable]
public class Polygon
{
    public Vector2[] Vertices;

    public Polygon(Vector2[] vertices)
    {
        // Copies into its own array, so later edits to the caller's array leave the polygon
        // unchanged.
        Vertices = new Vector2[vertices.Length];
        for (int i = 0; i < Vertices.Length; i++)
        {
            Vertices[i] = vertices[i];
        }
    }

    public static Polygon[] GetPolygonsFromCollider(PolygonCollider2D polyCollider)
    {
        Polygon[] polygons = new Polygon[polyCollider.pathCount];
        for (int i = 0; i < polygons.Length; i++)
        {
            polygons[i] = new Polygon(polyCollider.GetPath(i));
        }

        return polygons;
    }
}
