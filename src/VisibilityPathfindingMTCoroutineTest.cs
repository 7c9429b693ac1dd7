/*
 * Coroutine test that keeps asking VisibilityGraphPathfindingMT for a path from StartObj to the
 * mouse and shows each result on the LineRenderer. Each pass draws the previous result, starts a
 * new request and yields until that request finishes, so the line lags one request behind. Update
 * moves StartObj to the cursor on a left click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class VisibilityPathfindingMTCoroutineTest : MonoBehaviour
{
    public VisibilityGraphPathfindingMT PathfindingMT;
    public VisibilityGraphPathfinding Pathfinding;
    public GameObject StartObj;
    public Camera CurrentCamera;
    public LineRenderer LineRend;

    void Awake()
    {
        // Wraps the scene pathfinder, so Pathfinding must be assigned in the inspector.
        PathfindingMT = new VisibilityGraphPathfindingMT(Pathfinding);
        LineRend = GetComponent<LineRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(PathfindingTask());
    }

    IEnumerator PathfindingTask()
    {
        while (true)
        {
            Vector2 mousePos = CurrentCamera.MouseToWorldPoint();

            // Draws the path from the last finished request before starting the next one.
            LineRend.SetVertexCount(PathfindingMT.Path.Count);
            LineRend.SetPositions(PathfindingMT.Path.Select((p) => { return (Vector3)p; }).ToArray());

            PathfindingMT.CalculatePath(StartObj.transform.position, mousePos, false);
            // The loop resumes only when the pending calculation reports it is done.
            yield return PathfindingMT.WaitFor();
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 mousePos = CurrentCamera.MouseToWorldPoint();
        if (Input.GetMouseButtonDown(0))
        {
            StartObj.transform.position = mousePos;
        }
    }
}
