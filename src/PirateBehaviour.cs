/*
 * Drives a pirate ship as a four-state machine whose per-state behaviour is wired through
 * StatusCallbacks: setting CurrentStatus raises that status's StartCallback, Update raises its
 * UpdateCallback at a throttled rate, and each date change raises its DayChangedCallback. The
 * public <Status>_Start, _Update and _DateChanged methods are named after those slots. Init must
 * run before the per-frame methods, since it fills the database references, the pirate record and
 * the starting status that they read. Paths are requested from PathfindingMT and picked up by a
 * coroutine, then followed step by step in FixedUpdate, which writes the ship's position back into
 * the ActivePirate record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// Pairs one status with its three events. Lookups use First, so every status needs an entry or
/// First throws InvalidOperationException; with duplicate entries only the first is used.
/// </summary>
[Serializable]
public class PirateStatusCallback
{
    public PirateBehaviour.PirateStatus Status;
    public UnityEngine.Events.UnityEvent StartCallback;
    public UnityEngine.Events.UnityEvent UpdateCallback;
    public UnityEngine.Events.UnityEvent DayChangedCallback;
}

public class PirateBehaviour : ShipNavigation
{
    // STATUS
    public enum PirateStatus {
        Idle, 
        Chasing,
        ComingBack,
        Passive
    };

    public List<PirateStatusCallback> StatusCallbacks;   

    public NavigationSoundController Sound;

	private PiratesManager piratesManager;    // Parent manager
	private ShipNavigation userShip;
    private Events2Manager eventsManager;

    /// <summary>
    /// Game time of the last UpdateCallback dispatch; Init seeds it with a fixed early TimeStamp so
    /// the throttle in IsUpdateNeeded has something to compare against.
    /// </summary>
    private TimeStamp LastUpdate;

	// Pirate data
	private ActivePirate pirate;
    /// <summary>
    /// Half of the piracy modifier class BaseSize, used as the radius of the pirate's home area
    /// around PirateBase.
    /// </summary>
    private float pirateAreaRadius;
    
    // This is needed to keep track if we're here because the date has changed or because we've loaded the game
    // If it's true, then we do want to recalculate the path
    private bool statusRestored;

    /// <summary>
    /// TooltipCache keys: 00 and 01 form the header and name lines, and 02 or 03 give the status
    /// line, with 03 chosen only while Passive.
    /// </summary>
    private readonly int tp_PIRATEMAP_00 = "PIRATEMAP_00".GetHashCode();
    private readonly int tp_PIRATEMAP_01 = "PIRATEMAP_01".GetHashCode();
    private readonly int tp_PIRATEMAP_02 = "PIRATEMAP_02".GetHashCode();
    private readonly int tp_PIRATEMAP_03 = "PIRATEMAP_03".GetHashCode();

    /// <summary>
    /// Animator float set to 1 while Passive and 0 otherwise, by Init, Passive_Start and
    /// Idle_Start.
    /// </summary>
    private int whitenessAnimParam = Animator.StringToHash("Aggressive");

    /// <summary>
    /// Awake is called directly so the component's own setup has run before the fields below are
    /// filled.
    /// </summary>
    public void Init(PiratesManager manager, ActivePirate thisPirate, bool spawned) {
        Awake();
        gameStaticDB = LevelManager.Instance.gameStaticDB;

        pirateAreaRadius = gameStaticDB.Modifiers.GetClassSpec(ModifierClass.ModifierClassType.Piracy).BaseSize * 0.5f;

    	gameDB = LevelManager.Instance.gameDB;
		userShip = DBUtils.Instance.ShipNavigation;
        eventsManager = FindObjectOfType<Events2Manager>();
        tooltipCache = gameObject.GetComponentInParent<TooltipCache>();

        LastUpdate = new TimeStamp(1,1,1820);
        
        // Set own position, and the cell it stands on for the first physics step
        transform.localPosition = thisPirate.Position;
        currentCell = Pathfinding.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, true);

        // Draw in sailing mode
        StartAnimation(AnimType.Explore);

        // Start pirate mind
        pirate = thisPirate;
        if (spawned) {
            // Random.value lies in [0, 1], so a newly spawned pirate starts Idle or Passive with
            // about equal odds; assigning through the property raises that status's StartCallback.
            CurrentStatus = UnityEngine.Random.value < 0.5f ? PirateStatus.Idle : PirateStatus.Passive;
        }
        else {
            // The property setter is bypassed because the status is already stored in the record;
            // statusRestored is true only around this call, so a ReturnHome it triggers reuses the
            // saved pirate.Dest instead of picking a new random point.
            statusRestored = true;
            StatusCallbacks.First(c => c.Status == pirate.CurrentStatus).StartCallback.Invoke();
            statusRestored = false;
        }

        AnimatorController.SetFloat(whitenessAnimParam, CurrentStatus == PirateStatus.Passive ? 1f : 0f);
        AnimatorController.SetFloat(highlightAnimParam, 0);

        piratesManager = manager;

        UpdateTooltip();
	}

    /// <summary>
    /// The setter raises the StartCallback on every assignment, even when the new value equals the
    /// old one.
    /// </summary>
    public PirateStatus CurrentStatus {
        get { return pirate.CurrentStatus; }
        set {
            pirate.CurrentStatus = value;
            StatusCallbacks.First(c => c.Status == pirate.CurrentStatus).StartCallback.Invoke();
        }
    }

    public override bool IsUserShip() {
        return false;
    }

    public ActivePirate Pirate {
        get { return pirate; }
    }

    /// <summary>
    /// The three handlers registered here are unregistered in OnDisable, so a disabled pirate
    /// receives no date, combat or pause events.
    /// </summary>
    void OnEnable() {
        eventManager.RegisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
        eventManager.RegisterTo(OnCombatFinished, BaseSimulationEventManager.Slot.CombatFinished);
        eventManager.RegisterTo(OnPause, BaseSimulationEventManager.Slot.Paused);

    }

    void OnDisable() {
        
        eventManager.UnregisterTo(OnPause, BaseSimulationEventManager.Slot.Paused);
        eventManager.UnregisterTo(OnCombatFinished, BaseSimulationEventManager.Slot.CombatFinished);
        eventManager.UnregisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
    }

    #region State Machine Callbacks
    void OnDateChanged() {
        StatusCallbacks.First(c => c.Status == CurrentStatus).DayChangedCallback.Invoke();
    }

    /// <summary>
    /// Acts only if the user ship is within collision range when the combat ends and the last
    /// combat lists a dead pirate actor. On a Win where a dead pirate has Level 10 or more, the
    /// manager removes this pirate; in every other such case it turns Passive. For example, a loss
    /// with a level 3 pirate dead gives Passive, and a combat with no dead pirate changes nothing.
    /// </summary>
    void OnCombatFinished() {
        CombatItem lastCombatItem = gameDB.CombatHistory.GetLastCombat();
        if (IsCollidingWithUser) {
            // was it this pirate? We dont know for sure but a lack of pirate on the working list speaks for itself
            if (lastCombatItem.DeadActors2.FirstOrDefault(a => a.Actor == NewCombatActorSpec.ActorType.Pirate) != null) {
                // is the pirate dead?
                if (lastCombatItem.Outcome2 == NewCombatManager.CombatResult.Win) {
                    // defeated special ones disappear forever
                    if (lastCombatItem.DeadActors2.FirstOrDefault(a => a.Actor == NewCombatActorSpec.ActorType.Pirate && a.Level >= 10) != null) {                           
                            piratesManager.DefeatPirate(pirate);
                            return;
                        }
                    }
                BecomePassive();
            }
        }
    }
    #endregion Callbacks

    protected override void UpdateTooltip() {
        var objtt = tooltipCache.GetTooltip(tp_PIRATEMAP_00);
        var pirtt = tooltipCache.GetTooltip(tp_PIRATEMAP_01);
        var status = tooltipCache.GetTooltip(CurrentStatus == PirateStatus.Passive ? tp_PIRATEMAP_03 : tp_PIRATEMAP_02);

        StringBuilder sb = new StringBuilder(100);
        sb.AppendLine(objtt);
        // The name is formatted into the 01 entry, which is expected to hold a {0} placeholder.
        sb.AppendLine(string.Format(pirtt, pirate.Name));
        sb.Append(status);

        tooltipComponent.TooltipText = sb.ToString();
    }

    #region Convenience accessors
    /// <summary>
    /// All range checks compare straight 2D distance against PirateSpecs thresholds with strict
    /// less-than.
    /// </summary>
    public bool IsUserInFieldOfView {
        get { return Vector2.Distance(transform.position, userShip.transform.position) < gameStaticDB.PirateSpecs.ViewRange; }
    }

    public bool IsUserInCannonRange {
        get { return Vector2.Distance(transform.position, userShip.transform.position) < gameStaticDB.PirateSpecs.CannonRange; }
    }

    public bool IsCollidingWithUser {
        get { return Vector2.Distance(transform.position, userShip.transform.position) < gameStaticDB.PirateSpecs.CollisionRange; }
    }

    /// <summary>
    /// The mouse counts as hovering when within CollisionRange, the same radius used for the user
    /// ship.
    /// </summary>
    public bool IsMouseOnPirate {
        get { return Vector2.Distance(transform.position, Singleton<ColliderManager>.Instance.MousePosition) < gameStaticDB.PirateSpecs.CollisionRange; }
    }

    public Vector2 PirateBase {
        get {
            // Non-special pirates are based at their modifier's game object; special ones at the
            // quest mark that matches their quest pirate's type, quest number and mark number, and
            // First throws if none matches.
            if (!pirate.Special) {
                var go = modifiersManager.GetGameObjectFromModifier(pirate.IDRef);
                return go.transform.position;
            }

            var refPirate = gameStaticDB.QuestSpecs.QuestPirates.First(p => p.ID == pirate.IDRef);
            QuestMark refMark = gameStaticDB.QuestSpecs.Marks.First(
                m => m.QuestType == refPirate.QuestType &&
                            m.QuestNumber == refPirate.QuestNumber &&
                            m.MarkNumber == refPirate.MarkNumber);

            return refMark.Position;
        }
    }


    public bool IsFarFromArea {
        get {
            Vector2 homePos = PirateBase;
            float dist = Vector2.Distance(transform.position, homePos);
            // The leash shrinks when the pirate is slower than the user: with MaxDistanceFromArea
            // 10 and radius 3, the pirate gives up beyond 13 units normally, or beyond 8 units if
            // slower.
            return dist > gameStaticDB.PirateSpecs.MaxDistanceFromArea + pirateAreaRadius ||
                    ((IsSlowerThanUser) && dist > gameStaticDB.PirateSpecs.MaxDistanceFromArea * 0.5f + pirateAreaRadius);
        }
    }

    public bool IsSlowerThanUser {
        get { return DBUtils.Instance.GetPirateShipSpeed(this) < DBUtils.Instance.GetShipSpeed(); }
    }

    public bool IsVisible {
        get { return transform.GetChild(0).GetComponent<SpriteRenderer>().enabled; }
    }

    /// <summary>
    /// With 86400 game seconds per day and UpdateFrequency 4, the period is 21600, so the state
    /// update runs at most about four times per game day; the comparison is strict.
    /// </summary>
    private bool IsUpdateNeeded() {
        float updatePeriod = (float)gameStaticDB.CalendarInfo.GameSecondsPerDay
                            / (float)gameStaticDB.PirateSpecs.UpdateFrequency;

        return Utils.GetSecondsDifference(gameDB.CurrentTime, LastUpdate) > updatePeriod;
    }
    #endregion End of accessors

    /// <summary>
    /// Every call starts a new waiting coroutine, and Chasing_Update calls this on each throttled
    /// tick.
    /// </summary>
    private void CalculatePath(Vector2 dest)
    {
        PathfindingMT.CalculatePath(transform.position, dest, false);

        StartCoroutine(OnRouteCalculationFinished());
    }

    IEnumerator OnRouteCalculationFinished()
    {
        yield return PathfindingMT.WaitFor();
        // The old path is dropped only once the new result is ready; a result of zero or one point
        // leaves currentPath empty, so FixedUpdate has nothing to follow.
        currentPath.Clear();
        var path = PathfindingMT.Path.Slinq().ToList();
        if (path.Count > 1) {
            currentPath.Add(new ShipSubPath(path));
        }
    }

    #region Callbacks
    public void ReturnHome() {
        Vector2 pirateBase = PirateBase;
        // The target is a random point within half the area radius of the base, e.g. within 2
        // units for a radius of 4. A saved Dest of Vector2.zero is treated as having no saved
        // destination.
        Vector2 pointInArea = UnityEngine.Random.insideUnitCircle * pirateAreaRadius * 0.5f;
        Vector2 targetPosition = statusRestored && (pirate.Dest != Vector2.zero) ? pirate.Dest : pirateBase + pointInArea;

        CalculatePath(targetPosition);
    }

    #region State Machine Callbacks
    public void Passive_Start() {
        AnimatorController.SetFloat(whitenessAnimParam, 1f);
        // Records when Passive began, which Passive_DateChanged counts days from.
        pirate.StartPassive = new TimeStamp(gameDB.CurrentTime);
        ReturnHome();
    }
    public void ComingBack_Start() {
        ReturnHome();
    }
    public void Idle_Start() {
        AnimatorController.SetFloat(whitenessAnimParam, 0f);
    }
    public void Chasing_Start() {
        CalculatePath(userShip.transform.position);
        // Cleared so the collision in Chasing_Update can fire once per chase.
        pirate.CollidedInLastChase = false;
    }

    public void Idle_Update() {
        if (IsUserInFieldOfView) {
            CurrentStatus = PirateStatus.Chasing;
            return;
        }
    }
    public void Chasing_Update() {

        // Leaving sight or straying too far ends the chase before any collision is considered.
        if (!IsUserInFieldOfView || IsFarFromArea) {
            CurrentStatus = PirateStatus.ComingBack;
            return;
        }

        if (IsCollidingWithUser && !pirate.CollidedInLastChase) {
            // We don't send two combats per pirate
            Debug.Log("Pirate-User collision");
            pirate.CollidedInLastChase = true;

            // define collision event
            string eventID;
            if (pirate.Special) {
                var refPirate = gameStaticDB.QuestSpecs.QuestPirates.First(p => p.ID == pirate.IDRef);
                // Special pirates draw a random collision event from their quest pirate's list,
                // the others from the shared PirateSpecs list.
                eventID = refPirate.CollisionEvents.GetRandomArrayElement();
            } else {
                eventID = gameStaticDB.PirateSpecs.CollisionEvents.GetRandomArrayElement();
            }
            eventsManager.ForceEventActivation(eventID);

            DBUtils.Instance.Stats.AddPirateStat(PirateEventStat.PirateEventType.Encountered, pirate);
        }

        // The path is recalculated toward the user's current position on every throttled tick
        // while chasing.
        CalculatePath(userShip.transform.position);
    }
    public void ComingBack_Update() {
        // Requires an exactly zero velocity together with an empty path; FixedUpdate sets velocity
        // to zero when it removes the last sub-path.
        if (GetComponent<Rigidbody2D>().velocity == Vector2.zero && currentPath.Count == 0) {
            CurrentStatus = PirateStatus.Idle;
            return;
        }
    }
    public void Passive_Update() {
    }
    public void Idle_DateChanged() {
        //nothing
    }
    public void Chasing_DateChanged() {
        //nothing
    }
    public void ComingBack_DateChanged() {
        //nothing
    }
    public void Passive_DateChanged() {
        // Should come out of passive?
        int daysInPassive = gameDB.CurrentTime.GetDateTime().Subtract(pirate.StartPassive.GetDateTime()).Days;
        if (daysInPassive >= gameStaticDB.PirateSpecs.PassiveDays) {
            CurrentStatus = PirateStatus.Idle;
        }
    }
    #endregion State Machine Callbacks
    #endregion

    public void BecomePassive() {
        CurrentStatus = PirateStatus.Passive;
    }

    protected override ShipsDB.ShipClassType GetShipSize() {
        // special pirates have big ships
        return ShipsDB.ShipClassType.Large;
    }

    /// <summary>
    /// While the simulation is stopped the ship is halted and nothing else runs this frame. While
    /// it runs, currentCell is replaced only by a non-null walkable cell, so it keeps the last
    /// walkable cell the ship stood on.
    /// </summary>
    private void Update() {
        if (eventManager.IsRunning()) {
            // HACK: the path list doesnt remove the starting node so currentPath is always set to the current cell (while the pirate is not moving)
            GridCell newCell = Pathfinding.GraphData.Grid.GetCellFromPosition(transform.position.x, transform.position.y, false);
            if (newCell != null && newCell.IsWalkable()) {
                currentCell = newCell;
            }
        }
        else {
            SetVelocity(Vector2.zero);
            return;
        }


        // Update at a slower rate
        if (IsUpdateNeeded()) {
            StatusCallbacks.First(c => c.Status==CurrentStatus).UpdateCallback.Invoke();
            // LastUpdate becomes the current time rather than the previous time plus the period,
            // so ticks are spaced at least one period apart.
            LastUpdate = new TimeStamp(gameDB.CurrentTime);
        }

        AnimatorController.SetFloat(highlightAnimParam, IsCollidingWithUser || IsMouseOnPirate ? 1f : 0f);
    }

    private void FixedUpdate() {
        // Follows the first sub-path one step at a time: inside epsilon of the step's destination
        // it advances, or drops the sub-path after its last step, halting and switching to the
        // sailing-idle animation once none remain. Otherwise it steers straight toward the
        // destination at the pirate's speed converted from knots.
        if (currentPath.Count > 0 && eventManager.IsRunning()) {
			Vector2 dest = currentPath[0].GetDestination();
			// Squared distance is compared with epsilon squared, which matches comparing the plain
			// distance with epsilon.
			if (Vector2.SqrMagnitude(dest - (Vector2)transform.position) < epsilon*epsilon) {
				if (currentPath[0].IsLastStep()) {

					currentPath.RemoveAt(0);
					if (currentPath.Count == 0) {
						SetVelocity(Vector2.zero);
						StartAnimation(AnimType.Explore);
					}
				} else {
					currentPath[0].AdvanceToNextStep();
				}
			} else {
				Vector2 dirVec = dest - (Vector2)transform.position;
				dirVec.Normalize();

                float knots = DBUtils.Instance.GetPirateShipSpeed(this);
				float unitsPerSecond = gameStaticDB.KnotsToUnitsPerSec(knots);

				SetVelocity(dirVec * unitsPerSecond);

				StartAnimation(AnimType.SetSail);
			}

			// The record is refreshed every fixed step while a path is being followed, so a saved
			// game resumes from the latest position.
			pirate.Position = transform.localPosition; // Save position
		}
    }

    public void OnPirateSpotted() {
        if (!pirate.Special) {
            // Spotting a special pirate doesn't make it visible, just the map mark, so visibility depends on the quest MM
            Modifier pirateModifier = gameDB.Modifiers.Modifiers.First(m => pirate.IDRef == m.ID);
            pirateModifier.Visible = true;
        }
        pirate.Spotted = true;
    }

    /// <summary>
    /// Resumes the animation that matches the current motion: Explore when stopped, SetSail when
    /// moving.
    /// </summary>
    public void OnSetVisible() {

        if (GetComponent<Rigidbody2D>().velocity == Vector2.zero) {
            StartAnimation(AnimType.Explore);
        }
        else {
            StartAnimation(AnimType.SetSail);
        }
    }
}
