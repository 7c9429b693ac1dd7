/*
 * Test harness that runs every frame. It reports in touch whether this object's transformed
 * collider overlaps other's and draws this collider's outline. It also passes the mouse position
 * through Utils.GetNormalizedCoords and Utils.GetPointInBox, storing each stage in a public field.
 */
using UnityEngine;

public class OverlapBoxTest : MonoBehaviour
{
    public GameObject other;
    public bool touch;
    public Vector2 Coords;
    public Vector2 Mouse;
    public Vector2 Point;

    private LineRenderer lineRend;

    void Awake()
    {
        lineRend = GetComponent<LineRenderer>();
    }

    void Update()
    {
        Vector2[] bCollider = gameObject.GetTransformedCollider(Vector2.zero);
        Vector2[] aCollider = other.GetTransformedCollider(Vector2.zero);

        touch = Utils.OverlapBoxes(bCollider, aCollider);
        for (int i = 0; i < 5; ++i)
        {
            // Five positions taken with index i % 4 return to the first corner, closing the
            // outline; the LineRenderer is expected to hold five positions.
            lineRend.SetPosition(i, bCollider[i % 4]);
        }

        Mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Coords = Utils.GetNormalizedCoords(bCollider, Mouse);
        Point = Utils.GetPointInBox(bCollider, Coords);
    }
}
