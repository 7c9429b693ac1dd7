/*
 * Frame-driven test that polls VisibilityGraphPathfindingMT, draws its finished path and starts a
 * new request from StartObj toward the mouse. StartCity and EndCity choose which overload is
 * called. NoCity on a side means that side is a free point, and any other value sends that city
 * with safe dock id 0. A left click moves StartObj.
 */
using UnityEngine;
using System.Linq;

public class VisibilityPathfindingMTTest : MonoBehaviour
{
    public VisibilityGraphPathfindingMT PathfindingMT;
    public VisibilityGraphPathfinding Pathfinding;
    public GameObject StartObj;

    public CityDB.CityID StartCity;
    public CityDB.CityID EndCity;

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
        if (Input.GetMouseButtonDown(0))
        {
            StartObj.transform.position = mousePos;
        }

        // Waits while a request is pending, so no new request overlaps it and the line keeps its
        // last result.
        if (!PathfindingMT.IsDone)
            return;

        LineRend.SetVertexCount(PathfindingMT.Path.Count);
        LineRend.SetPositions(PathfindingMT.Path.Select((p) => { return (Vector3)p; }).ToArray());

        if (StartCity == CityDB.CityID.NoCity)
        {
            if (EndCity == CityDB.CityID.NoCity)
            {
                PathfindingMT.CalculatePath(StartObj.transform.position, mousePos, false);
            }
            else
            {
                // The mouse position is passed as the end point together with the city, so the end
                // copies that city's edges.
                PathfindingMT.CalculatePath(StartObj.transform.position, mousePos, EndCity, 0);
            }
        }
        else
        {
            if (EndCity == CityDB.CityID.NoCity)
            {
                PathfindingMT.CalculatePath(StartObj.transform.position, StartCity, 0, mousePos, false);
            }
            else
            {
                // Both ends are cities, so every edge comes from the two city nodes plus a
                // possible direct segment between the points.
                PathfindingMT.CalculatePath(StartObj.transform.position, StartCity, 0, mousePos, EndCity, 0);
            }
        }
    }
}
