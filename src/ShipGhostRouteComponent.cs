/*
 * Draws a preview route from the ship to the mouse cursor as a chain of repeating-sprite line
 * segments, with paths computed by a background pathfinding job. Each frame, once the previous job
 * is done, Update copies its path, moves the last point onto the cursor and redraws the segments.
 * It then starts a new request, choosing the variant by whether the ship and the cursor are in a
 * city. Line objects are pooled, with hidden ones reused, and the route is cleared when navigation
 * finishes or cannot start.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Smooth.Slinq;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using static CityDB;

public class ShipGhostRouteComponent : MonoBehaviour
{
	public ShipNavigation Ship;
	public GameObject RouteLineObject;

	public NavigationCameraController CameraController;
	public SimulationEventManager EventManager;
	public VisibilityGraphPathfinding Pathfinding;
	public QuestMapManager QuestMapManager;

	private VisibilityGraphPathfindingMT PathfindingMT;

	private List<GameObject> RouteLines;

	private List<GameObject> AvailableRouteLines;

	private List<Vector2> navPath;

	void Awake ()
	{
		RouteLines = new List<GameObject>();

		AvailableRouteLines = new List<GameObject>();

		PathfindingMT = new VisibilityGraphPathfindingMT(Pathfinding);

		navPath = new List<Vector2>();
	}

	void OnEnable()
	{
		EventManager.RegisterTo(OnRouteStart, SimulationEventManager.SimulationEvent.NavigationStarted);
		EventManager.RegisterTo(OnRouteChanged, SimulationEventManager.SimulationEvent.NavigationChanged);
		EventManager.RegisterTo(OnRouteFinished, SimulationEventManager.SimulationEvent.NavigationFinished);
	}

	void OnDisable()
	{
		EventManager.UnregisterTo(OnRouteFinished, SimulationEventManager.SimulationEvent.NavigationFinished);
		EventManager.UnregisterTo(OnRouteChanged, SimulationEventManager.SimulationEvent.NavigationChanged);
		EventManager.UnregisterTo(OnRouteStart, SimulationEventManager.SimulationEvent.NavigationStarted);
	}

	/// <summary>
	/// Lines that OnRouteChanged removes from RouteLines stay hidden in AvailableRouteLines, so
	/// this loop picks them up again.
	/// </summary>
	private GameObject CreateRouteLine()
	{
		// Find an unused gameobject in the pool, if there is one, return it		
		foreach (GameObject routeLine in AvailableRouteLines)
		{
			if (!routeLine.GetComponent<SpriteRenderer>().enabled)
			{
				return routeLine;
			}
		}

		// Create a new route line and return it
		GameObject newRouteLine = (GameObject)Instantiate(RouteLineObject);
		newRouteLine.transform.parent = transform;
		AvailableRouteLines.Add(newRouteLine);
		
		return newRouteLine;
	}

	private void SetRouteLine(int index, Vector2 start, Vector2 end)
	{
		// If the route line list doesn't have the requested index, we create new instances up until the requested index (or later)
		if (index >= RouteLines.Count)
		{
			// Example: with 2 lines and index 4, three more are created so that indices 2 to 4
			// exist.
			int instancesToCreate = index - RouteLines.Count + 1;

			for (int i = 0; i < instancesToCreate; i++)
			{
				RouteLines.Add(CreateRouteLine());
			}
		}

		// We get the route line we are going to use, set it in place
		GameObject routeLine = RouteLines[index];
		SpriteRepeatingController lineController = routeLine.GetComponent<SpriteRepeatingController>();

		routeLine.transform.position = start;

		Vector2 offset = end - start;
		offset.Unitize();

		// The rotation turns the object's local X axis from start toward end, and UpdateLength
		// stretches it to the segment's length.
		float angle = Vector2.right.AngleCCW(offset);
		Quaternion rotation = Quaternion.Euler(0f, 0f, angle);

		routeLine.transform.rotation = rotation;

		routeLine.GetComponent<SpriteRenderer>().enabled = true;

		lineController.UpdateLength(Vector2.Distance(start, end));
	}

	private void BuildRoute()
	{
		// First set all to "deleted"
		ClearRoute();

		// N path points give N-1 segments, so an empty or single-point path draws nothing.
		for (int i = 0; i < (navPath.Count - 1); i++)
		{
			SetRouteLine(i, navPath[i], navPath[i + 1]);
		}
	}

	private void ClearRoute()
	{
		foreach (var routeLine in RouteLines)
		{
			routeLine.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	private void OnRouteStart()
	{
		BuildRoute();
	}

	private void OnRouteChanged()
	{
		// We remove the old line, and let the update reconstruct correctly (without the first point, of course)
		RouteLines[0].GetComponent<SpriteRenderer>().enabled = false;
		RouteLines.RemoveAt(0);
	}

	private void OnRouteFinished()
	{
		ClearRoute();
	}

	private void Update()
	{
		Vector2 mouse = CameraController.MainCamera.MouseToWorldPoint();

		// While a request is still running, the current drawing stays as it is and no new request
		// is issued.
		if (!PathfindingMT.IsDone)
		{
			return;
		}

		// The route is hidden when navigation can't start or no collider lies under the map layer.
		if (!EventManager.CanStartNavigation() || (ColliderManager.Instance.GetTopCollider(Pathfinding.GraphData.MapLayer) == null))
		{
			ClearRoute();
			return;
		}

		// The path comes from the previous request and lags the cursor. Replacing the last point
		// with the current mouse position makes the line end at the cursor.
		navPath = PathfindingMT.Path.Slinq().ToList();

		if (navPath.Count > 0)
		{
			navPath[navPath.Count - 1] = mouse;
		}

		BuildRoute();

		Vector2 curShipPos = Ship.GetCurrentStartingPosition();

		// A ship inside an obstacle polygon may be in a city. GetCityFromPosition confirms this
		// and supplies the city and dock ID, and it can set isShipInCity back to false.
		bool isShipInCity = PathfindingMT.Pathfinding.GraphData.GraphData.IsInObstacles(curShipPos, true);
			
		CityID shipCity = CityID.NoCity;
		int shipSafedock = 0;

		if (isShipInCity)
		{
			isShipInCity = DBUtils.Instance.GetCityFromPosition(curShipPos, out shipCity, out shipSafedock);
		}

		CityID mouseCity = CityID.NoCity;
		int mouseSafedock = 0;
		bool mouseIsInCity = DBUtils.Instance.GetCityFromPosition(mouse, out mouseCity, out mouseSafedock);

		// canIssueOrder is true only when a quest map layer collider lies under the cursor. It is
		// passed only to the requests whose destination is not a city.
		bool canIssueOrder = ColliderManager.Instance.GetTopCollider(mouse, QuestMapManager.QuestMapLayer) != null;

		// Four request variants follow: city to city, city to point, point to city, and point to
		// point.
		if (isShipInCity)
		{
			if (mouseIsInCity)
			{
				PathfindingMT.CalculatePath(curShipPos, shipCity, shipSafedock, mouse, mouseCity, mouseSafedock);
			}
			else
			{
				PathfindingMT.CalculatePath(curShipPos, shipCity, shipSafedock, mouse, canIssueOrder);
			}
		}
		else
		{
			if (mouseIsInCity)
			{
				PathfindingMT.CalculatePath(curShipPos, mouse, mouseCity, mouseSafedock);
			}
			else
			{
				PathfindingMT.CalculatePath(curShipPos, mouse, canIssueOrder);
			}
		}
	}
}
