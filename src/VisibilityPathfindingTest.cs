/*
 * Synchronous test that calls GetPath every frame from the Start object to the mouse and draws the
 * result on the LineRenderer. Inside shows whether Start lies inside the first obstacle polygon.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class VisibilityPathfindingTest : MonoBehaviour
{
    public VisibilityGraphPathfinding Pathfinding;
    public GameObject Start;
    public Camera CurrentCamera;
    public LineRenderer LineRend;
    public bool Inside;

    void Awake()
    {
        LineRend = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Reads only Polygons[0], so this flag ignores every other obstacle.
        Inside = Utils.InsidePolygon(Pathfinding.Pathfinding.Graph.Graph.Polygons[0].Vertices, Start.transform.position);

        Vector2 mousePos = CurrentCamera.MouseToWorldPoint();
        // The path is computed before a click moves Start, so after a click the line updates one
        // frame later.
        List<Vector2> positions = Pathfinding.GetPath(Start.transform.position, mousePos, false);

        if (Input.GetMouseButtonDown(0))
        {
            Start.transform.position = mousePos;
        }

        // GetPath hands back the reused lastPath list, which an empty query leaves empty.
        if (positions != null)
        {
            LineRend.SetVertexCount(positions.Count);
            LineRend.SetPositions(positions.Select((p) => { return (Vector3)p; }).ToArray());
        }
    }
}
