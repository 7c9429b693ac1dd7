/*
 * Interactive test in which holding the left mouse button drags StartObj and holding the right
 * drags EndObj. Each frame in which VisibilityGraphPathfindingMT is idle, the last path is drawn
 * and a new request is started between the two objects.
 */
using UnityEngine;
using System.Linq;

public class VisibilityPathfindingTestArticle : MonoBehaviour
{
    public VisibilityGraphPathfindingMT PathfindingMT;
    public VisibilityGraphPathfinding Pathfinding;
    public GameObject StartObj;
    public GameObject EndObj;
    public Camera CurrentCamera;
    public LineRenderer LineRend;

    void Awake()
    {
        PathfindingMT = new VisibilityGraphPathfindingMT(Pathfinding);
        LineRend = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 mousePos = CurrentCamera.MouseToWorldPoint();
        // GetMouseButton stays true while the button is held, so the object follows the cursor
        // rather than moving once per click.
        if(Input.GetMouseButton(0))
        {
            StartObj.transform.position = mousePos;
        }
        if(Input.GetMouseButton(1))
        {
            EndObj.transform.position = mousePos;
        }

        // Skips the frame while a request is running, so each path is drawn only once it has
        // finished.
        if (!PathfindingMT.IsDone)
            return;

        LineRend.SetVertexCount(PathfindingMT.Path.Count);
        LineRend.SetPositions(PathfindingMT.Path.Select((p) => { return (Vector3)p; }).ToArray());

        PathfindingMT.CalculatePath((Vector2)StartObj.transform.position, (Vector2)EndObj.transform.position, false);
    }
}
