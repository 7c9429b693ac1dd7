using System.Collections;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// Moves a ship over the sea map along its route. The player's ship takes its route from a click
/// on the map (VisibilityGraphPathfinding finds the way around land), sails it leg by leg at the
/// ship's speed, keeps its map position and cell in the game state, and on reaching a harbour opens
/// its popup. PirateBehaviour derives from it for the pirate ships.
/// </summary>
public class ShipNavigation : MonoBehaviour
{
	public enum NavigationType
	{
		Sailing,
		DropAnchor,
		HuntWhales
	}

	protected enum AnimType
	{
		Explore,
		SetSail
	}

	public VisibilityGraphPathfinding Pathfinding;
	public QuestMapManager QuestMapManager;
	public Animator AnimatorController;
	public GameObject Blink;

	// Distances from the ship within which the quest marks are found
	public float questRadius;
	public float bigQuestRadius;

	public bool CanTeleport;

	public NavigationType NavType = NavigationType.DropAnchor;

	// The harbour the ship is in (null at sea)
	public CityComponent CurrentCity;

	// The arrival date set when the route started, and the days the ship is now behind it
	public TimeStamp TargetDate = new TimeStamp();
	public float DelayDays;

	protected GameDB gameDB;
	protected GameStaticDB gameStaticDB;
	protected SimulationEventManager eventManager;
	protected NavigationModifiersManager modifiersManager;
	protected TooltipCache tooltipCache;
	protected TooltipComponent tooltipComponent;

	protected VisibilityGraphPathfindingMT PathfindingMT;
	protected List<ShipSubPath> currentPath;
	protected GridCell currentCell;

	// Distance at which a waypoint counts as reached
	protected float epsilon = 0.01f;
	protected int highlightAnimParam = Animator.StringToHash("Highlight");
	private int sailingAnimParam = Animator.StringToHash("Sailing");
	private int sizeAnimParam = Animator.StringToHash("Size");

	private Vector2 lastDirection = Vector2.right;
	private bool calculatingRoute;

	public GridCell CurrentCell {
		get { return currentCell; }
	}

	protected void Awake()
	{
		if (currentPath == null) {
			currentPath = new List<ShipSubPath>();
		}
		eventManager = FindObjectOfType<SimulationEventManager>();
		modifiersManager = FindObjectOfType<NavigationModifiersManager>();
		tooltipComponent = GetComponent<TooltipComponent>();
		if (Pathfinding != null) {
			PathfindingMT = new VisibilityGraphPathfindingMT(Pathfinding);
		}
	}

	void OnLevelLoaded()
	{
		if (!IsUserShip()) {
			return;
		}
		gameDB = LevelManager.Instance.gameDB;
		gameStaticDB = LevelManager.Instance.gameStaticDB;
		tooltipCache = gameObject.GetComponentInParent<TooltipCache>();

		// The ship stands where the game state left it
		transform.localPosition = gameDB.Ship.MapPosition;
		currentCell = Pathfinding.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, true);

		CityDB.CityID city;
		int safeDock;
		if (Singleton<DBUtils>.Instance.GetCityFromPosition(transform.position, out city, out safeDock)) {
			CurrentCity = FindCity(city, safeDock);
		}

		if (AnimatorController != null) {
			AnimatorController.SetInteger(sizeAnimParam, (int)GetShipSize());
		}
		StartAnimation(AnimType.Explore);
		UpdateTooltip();
	}

	void OnEnable()
	{
		if (eventManager == null) {
			eventManager = FindObjectOfType<SimulationEventManager>();
		}
		eventManager.RegisterTo(OnPause, BaseSimulationEventManager.Slot.Paused);
		eventManager.RegisterTo(OnDayChanged, BaseSimulationEventManager.Slot.DateChanged);
		eventManager.RegisterTo(OnPopupMainAction, BaseSimulationEventManager.Slot.PauseMapPopupClick);
		eventManager.RegisterTo(OnHuntWhales, BaseSimulationEventManager.Slot.ExploreArea);
	}

	void OnDisable()
	{
		eventManager.UnregisterTo(OnHuntWhales, BaseSimulationEventManager.Slot.ExploreArea);
		eventManager.UnregisterTo(OnPopupMainAction, BaseSimulationEventManager.Slot.PauseMapPopupClick);
		eventManager.UnregisterTo(OnDayChanged, BaseSimulationEventManager.Slot.DateChanged);
		eventManager.UnregisterTo(OnPause, BaseSimulationEventManager.Slot.Paused);
	}

	public virtual bool IsUserShip()
	{
		return true;
	}

	protected virtual void UpdateTooltip()
	{
	}

	protected virtual ShipsDB.ShipClassType GetShipSize()
	{
		return gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship).Class;
	}

	public List<ShipSubPath> GetSubPaths()
	{
		return currentPath;
	}

	/// <summary>
	/// The heading of the ship: where it sails, or where it last sailed when stopped.
	/// </summary>
	public Vector2 GetDirection()
	{
		Vector2 velocity = GetComponent<Rigidbody2D>().velocity;
		if (velocity != Vector2.zero) {
			lastDirection = velocity.normalized;
		}
		return lastDirection;
	}

	/// <summary>
	/// Where a new leg starts: the end of the route when the route-set keys add a leg to it,
	/// else the ship itself.
	/// </summary>
	public Vector2 GetCurrentStartingPosition()
	{
		if (currentPath.Count > 0 && IsAddingLeg()) {
			return currentPath[currentPath.Count - 1].GetEndPosition();
		}
		return transform.position;
	}

	/// <summary>
	/// Drops the legs from index on; with no leg left the ship stops.
	/// </summary>
	public void ClearRouteAfterIndex(int index)
	{
		index = Mathf.Max(0, index);
		if (index < currentPath.Count) {
			currentPath.RemoveRange(index, currentPath.Count - index);
		}
		if (currentPath.Count == 0) {
			StopRoute();
		} else {
			SetTargetDate();
		}
	}

	protected void SetVelocity(Vector2 velocity)
	{
		GetComponent<Rigidbody2D>().velocity = velocity;
	}

	protected void StartAnimation(AnimType anim)
	{
		if (AnimatorController != null) {
			AnimatorController.SetBool(sailingAnimParam, anim == AnimType.SetSail);
		}
	}

	protected void OnPause()
	{
		SetVelocity(Vector2.zero);
	}

	bool IsAddingLeg()
	{
		OptionsDB options = FindObjectOfType<OptionsDB>();
		KeyCode[] keys = options != null ? options.NavigationRouteSetModifiers : null;
		if (keys == null) {
			return false;
		}
		foreach (KeyCode key in keys) {
			if (Input.GetKey(key)) {
				return true;
			}
		}
		return false;
	}

	void UpdateCurrentCell()
	{
		GridCell newCell = Pathfinding.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, true);
		if (newCell != null && newCell != currentCell) {
			currentCell = newCell;
			eventManager.Fire((int)BaseSimulationEventManager.Slot.ShipChangedNode);
		}
	}

	CityComponent FindCity(CityDB.CityID city, int safeDock)
	{
		foreach (CityComponent comp in FindObjectsOfType<CityComponent>()) {
			if (comp.City == city && (city != CityDB.CityID.CustomSafeDock || comp.IDSafeDock == safeDock)) {
				return comp;
			}
		}
		return null;
	}

	private void Update()
	{
		if (!IsUserShip() || calculatingRoute) {
			return;
		}

		if (CanTeleport && Input.GetMouseButtonDown(2)) {
			transform.position = Singleton<ColliderManager>.Instance.MousePosition;
			gameDB.Ship.MapPosition = transform.localPosition;
			UpdateCurrentCell();
			return;
		}

		if (!Input.GetMouseButtonDown(0) || !eventManager.CanStartNavigation()) {
			return;
		}
		// Only a click whose topmost collider is the map (or a harbour or a quest's area on it) sets a target
		Collider2D top = Singleton<ColliderManager>.Instance.GetTopCollider();
		LayerMask routeMask = Pathfinding.GraphData.MapLayer.value | Pathfinding.GraphData.CityLayer.value | (QuestMapManager != null ? QuestMapManager.QuestMapLayer.value : 0);
		if (top == null || ((1 << top.gameObject.layer) & routeMask.value) == 0) {
			return;
		}

		Vector2 target = Singleton<ColliderManager>.Instance.MousePosition;
		Vector2 start = GetCurrentStartingPosition();
		bool addLeg = currentPath.Count > 0 && IsAddingLeg();

		CityDB.CityID startCity = CityDB.CityID.NoCity;
		int startDock = 0;
		bool startInCity = Pathfinding.GraphData.GraphData.IsInObstacles(start, true)
			&& Singleton<DBUtils>.Instance.GetCityFromPosition(start, out startCity, out startDock);
		if (!startInCity) {
			startCity = CityDB.CityID.NoCity;
			startDock = 0;
		}
		CityDB.CityID endCity;
		int endDock;
		bool endInCity = Singleton<DBUtils>.Instance.GetCityFromPosition(target, out endCity, out endDock);
		bool forceOnEnd = QuestMapManager != null && Singleton<ColliderManager>.Instance.GetTopCollider(target, QuestMapManager.QuestMapLayer) != null;

		if (startInCity) {
			if (endInCity) {
				PathfindingMT.CalculatePath(start, startCity, startDock, target, endCity, endDock);
			} else {
				PathfindingMT.CalculatePath(start, startCity, startDock, target, forceOnEnd);
			}
		} else {
			if (endInCity) {
				PathfindingMT.CalculatePath(start, target, endCity, endDock);
			} else {
				PathfindingMT.CalculatePath(start, target, forceOnEnd);
			}
		}
		StartCoroutine(OnRouteCalculated(addLeg));
	}

	/// <summary>
	/// A path of one point or none (a target on land or out of reach) is refused.
	/// </summary>
	IEnumerator OnRouteCalculated(bool addLeg)
	{
		calculatingRoute = true;
		yield return PathfindingMT.WaitFor();
		calculatingRoute = false;

		List<Vector2> path = PathfindingMT.Path.Slinq().ToList();
		if (path.Count < 2) {
			yield break;
		}

		if (!addLeg) {
			currentPath.Clear();
		}
		currentPath.Add(new ShipSubPath(path));

		CurrentCity = null;
		NavType = NavigationType.Sailing;
		SetTargetDate();
		DelayDays = 0;

		eventManager.Fire((int)BaseSimulationEventManager.Slot.RouteSet);
		FindObjectOfType<NavigationSoundController>().PlayRouteSet();
		eventManager.Fire((int)BaseSimulationEventManager.Slot.NavigationStarted);
	}

	void SetTargetDate()
	{
		TargetDate = new TimeStamp(gameDB.CurrentTime);
		float days = Singleton<DBUtils>.Instance.GetDaysLeftToTarget();
		float seconds = days * gameStaticDB.CalendarInfo.GameSecondsPerDay;
		TargetDate.AddSeconds(seconds, gameStaticDB.CalendarInfo.GameSecondsPerDay);
	}

	/// <summary>
	/// Each day the delay is what the route still takes at today's speed beyond the target date.
	/// </summary>
	void OnDayChanged()
	{
		if (!IsUserShip() || currentPath.Count == 0) {
			return;
		}
		float daysLeft = Singleton<DBUtils>.Instance.GetDaysLeftToTarget();
		if (Singleton<DBUtils>.Instance.GetShipSpeed() > 0) {
			DelayDays = daysLeft - Utils.GetDaysDifference(TargetDate, gameDB.CurrentTime);
		}
	}

	void StopRoute()
	{
		SetVelocity(Vector2.zero);
		StartAnimation(AnimType.Explore);
		NavType = NavigationType.DropAnchor;
		eventManager.Fire((int)BaseSimulationEventManager.Slot.NavigationFinished);
	}

	/// <summary>
	/// The route's end: in a harbour the ship docks and its popup opens; at sea the map popup
	/// opens (drop anchor, hunt whales, create a safe dock, sail away).
	/// </summary>
	void OnArrived()
	{
		StopRoute();

		CityDB.CityID city;
		int safeDock;
		if (Singleton<DBUtils>.Instance.GetCityFromPosition(transform.position, out city, out safeDock)) {
			CurrentCity = FindCity(city, safeDock);
			if (CurrentCity != null) {
				CityDB record = gameStaticDB.GetCityRecord(city);
				if (record.HarborType == HarborTypeDB.HarborTypeID.City) {
					eventManager.ShowPopup(SimulationEventManager.PopupType.Harbor);
				} else {
					eventManager.ShowPopup(SimulationEventManager.PopupType.NonCityHarbor);
				}
			}
		} else {
			eventManager.ShowPopup(SimulationEventManager.PopupType.CreateSafeDock);
		}
	}

	/// <summary>
	/// "Hunt whales" in the map popup: the ship cruises the whale area, which raises the chance to meet them.
	/// </summary>
	void OnHuntWhales()
	{
		NavType = NavigationType.HuntWhales;
	}

	/// <summary>
	/// "Enter the harbor" in the harbour popup: the ship docks and the Harbor level loads.
	/// </summary>
	void OnPopupMainAction()
	{
		if (!IsUserShip() || CurrentCity == null || eventManager.CurrentPopup != SimulationEventManager.PopupType.Harbor) {
			return;
		}
		gameDB.CurrentCity = CurrentCity.City;
		HarborNotificationsHandler.OnArrivalFromSea();
		Singleton<DBUtils>.Instance.OnEnterHarbor();
		Singleton<DBUtils>.Instance.RemoveStatesAtHarborVisit();
		Singleton<LevelManager>.Instance.SwitchLevel(LevelManager.LevelType.Harbor);
	}

	private void FixedUpdate()
	{
		if (!IsUserShip() || currentPath.Count == 0) {
			return;
		}
		if (!eventManager.IsRunning()) {
			SetVelocity(Vector2.zero);
			return;
		}

		Vector2 dest = currentPath[0].GetDestination();
		if (Vector2.SqrMagnitude(dest - (Vector2)transform.position) < epsilon * epsilon) {
			transform.position = new Vector3(dest.x, dest.y, transform.position.z);
			if (currentPath[0].IsLastStep()) {
				currentPath.RemoveAt(0);
				if (currentPath.Count == 0) {
					OnArrived();
				}
			} else {
				currentPath[0].AdvanceToNextStep();
				eventManager.Fire((int)BaseSimulationEventManager.Slot.NavigationChanged);
			}
		} else {
			float unitsPerSecond = gameStaticDB.KnotsToUnitsPerSec(Singleton<DBUtils>.Instance.GetShipSpeed());
			Vector2 toDest = dest - (Vector2)transform.position;
			// The last step of a frame stops on the waypoint instead of passing it
			float step = unitsPerSecond * Time.fixedDeltaTime;
			if (step >= toDest.magnitude && Time.fixedDeltaTime > 0f) {
				SetVelocity(toDest / Time.fixedDeltaTime);
			} else {
				SetVelocity(toDest.normalized * unitsPerSecond);
			}
			StartAnimation(unitsPerSecond > 0f ? AnimType.SetSail : AnimType.Explore);
			eventManager.Fire((int)BaseSimulationEventManager.Slot.AfterDistance);
		}

		gameDB.Ship.MapPosition = transform.localPosition;
		UpdateCurrentCell();
	}
}
