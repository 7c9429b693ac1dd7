/*
 * Models winds on an eight-point compass and turns the wind at the ship's cell into a speed
 * modifier. Directions are numbered clockwise from N, and the static angle and vector tables
 * follow that same enum order. On each DateChanged event it drops expired forced winds and starts
 * a coroutine that hands this manager to a WindsDailyUpdateMT task. DailyUpdate rolls a direction
 * change and an intensity change for each wind spec. GetSpeedModifier finds the spec that covers
 * the ship's cell, caches the result per cell and fires CurrentWindBonusOrMalusChanged when the
 * active wind changes. Init must run before the direction helpers, and OnLevelLoaded must run
 * before the daily or speed code, because these are where AllDirections and the DB references are
 * filled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Delegates;
using Smooth.Slinq;

public class WindsManager:MonoBehaviour
{
  public enum Direction {N, NE, E, SE, S, SW, W, NW};
  /// <summary>
  /// Stays null until Init runs. Awake calls Init, and static callers may need to call it
  /// themselves.
  /// </summary>
  public static Direction[] AllDirections;

  /// <summary>
  /// Degrees measured counterclockwise from +X (E = 0, N = 90), indexed in the same order as
  /// Direction.
  /// </summary>
  public static float[] DirectionAngles = new float[]{90, 45, 0, 315, 270, 225, 180, 135};
  public static Vector2[] DirectionVectors = new Vector2[]{ new Vector2(0, 1), new Vector2(0.707f, 0.707f), new Vector2(1, 0),
                                                            new Vector2(0.707f, -0.707f), new Vector2(0, -1), new Vector2(-0.707f, -0.707f),
                                                            new Vector2(-1, 0), new Vector2(-0.707f, 0.707f)};
  /// <summary>
  /// The value is cos 22.5 degrees, about 0.924, which is half of a 45-degree sector. A unit vector
  /// within 22.5 degrees of a compass direction has a dot product at or above it.
  /// </summary>
  public static float DirectionCosThreshold = Mathf.Cos(22.5f * Mathf.Deg2Rad);

  public enum PrevailingWindType {NoPrevailingWind, Standard, Roaring};
  public enum Intensity {NoWind, NormalWind, HighWind};

  public int MaxDistanceForWindward;

  public SimulationEventManager SimEventManager;

  public ShipNavigation Ship;
  public GameObject WindTemplate;
  public GameObject WindRoot;

  [NonSerialized] public Wind LastWind;
  [NonSerialized] public List<ForcedWind> ForcedWinds;

  GameStaticDB gameStaticDB;
  GameDB gameDB;

  List<WindMapObject> WindObjects;

  GridCell LastCellChecked;
  WindsDailyUpdateMT lastDailyUpdateTask;

  void Awake()
  {
    Init();
    ForcedWinds = new List<ForcedWind>();
  }

  public static void Init()
  {
    AllDirections = (Direction[])Enum.GetValues(typeof(Direction));
  }

  void OnEnable()
  {
    SimEventManager.RegisterTo(OnDateChanged, SimulationEventManager.SimulationEvent.DateChanged);
  }

  void OnDisable()
  {
    SimEventManager.UnregisterTo(OnDateChanged, SimulationEventManager.SimulationEvent.DateChanged);
  }

  /// <summary>
  /// Gives the circular step count between two directions, from 0 to 4. For N (0) and NW (7) the
  /// terms are 7, 15, 1 and 7, so the result is 1.
  /// </summary>
  public static int GetDirectionsDistance(Direction dir1, Direction dir2)
  {
    int count = AllDirections.Length;
    return Mathf.Min(Mathf.Abs((int)dir1 - (int)dir2),
                     Mathf.Abs((int)dir1 - ((int)dir2 + count)),
                     Mathf.Abs(((int)dir1 + count) - (int)dir2),
                     Mathf.Abs(((int)dir1 + count) - ((int)dir2 + count)));
  }

  /// <summary>
  /// Results come out in enum order. For N with maxDistance 1 and includePivot false the result is
  /// {NE, NW}; with includePivot true it also contains N.
  /// </summary>
  public static Direction[] GetCloseDirections(Direction dir, int maxDistance, bool includePivot)
  {
    List<Direction> closeDirs = new List<Direction>();

    foreach (Direction d in AllDirections)
    {
      if (!includePivot && d == dir)
        continue;

      if (GetDirectionsDistance(dir, d) <= maxDistance)
        closeDirs.Add(d);
    }

    return closeDirs.ToArray();
  }

  public enum SailingStatus {Windward, Leeward};
  /// <summary>
  /// Windward when the compass step count between the wind and bow directions is at most
  /// MaxDistanceForWindward, leeward otherwise.
  /// </summary>
  public SailingStatus GetSailingStatus(Direction windDir, Direction bowDir)
  {
    return GetDirectionsDistance(windDir, bowDir) <= MaxDistanceForWindward ? SailingStatus.Windward : SailingStatus.Leeward;
  }

  /// <summary>
  /// The first loop returns the first direction whose dot product reaches the threshold, which for
  /// a unit vector means within 22.5 degrees. If none reaches it, for example with a short vector,
  /// the largest dot product is used instead. A zero vector gives all dots 0 and yields N.
  /// </summary>
  public Direction GetDirectionFromVector(Vector2 vec)
  {
    for (int i = 0; i < AllDirections.Length; i++)
    {
      float dot = Vector2.Dot(vec, DirectionVectors[i]);
      if (dot >= DirectionCosThreshold)
        return (Direction)i;
    }

    List<float> dots = DirectionVectors.Slinq().Select(v => Vector2.Dot(vec, v)).ToList();

    int maxDotInd = -1;
    // The strict comparison keeps the earliest index on ties.
    for (int i = 0; i < dots.Count; i++)
    {
      if (maxDotInd == -1 || dots[i] > dots[maxDotInd])
        maxDotInd = i;
    }

    return (Direction)maxDotInd;
  }

  void OnLevelLoaded()
  {
    gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
    gameDB = Singleton<LevelManager>.Instance.gameDB;

    WindObjects = new List<WindMapObject>();

    // Map objects are made only for prevailing winds, and their visibility follows the GUI winds
    // filter.
    foreach (var spec in gameStaticDB.Winds.Specs)
    {
      if (spec.Prevailing == PrevailingWindType.NoPrevailingWind)
        continue;

      GameObject windObject = Instantiate(WindTemplate) as GameObject;
      windObject.transform.parent = WindRoot.transform;
      
      WindMapObject windMapObject = windObject.GetComponent<WindMapObject>();
      windMapObject.Init(spec.ID);
    
      WindObjects.Add(windMapObject);
    }

    SetWindObjectsActive(gameDB.GUIConfig.WindsFilterActive);
  }
  
  /// <summary>
  /// If the task fails to start, the error is logged and the coroutine ends. Otherwise it waits on
  /// the task's WaitFor.
  /// </summary>
  IEnumerator DailyUpdateMT()
  {
    lastDailyUpdateTask = new WindsDailyUpdateMT();
  
    if (!lastDailyUpdateTask.DoUpdateWinds(this))
    {
      Debug.LogError("FATAL ERROR: Unable to start winds daily update");
      yield break;
    }

    yield return lastDailyUpdateTask.WaitFor();
  }

  public void DailyUpdate()
  {
    foreach (var curWindSpec in gameStaticDB.Winds.Specs)
    {
      // Expects a Wind in gameDB whose IDWind matches every spec.
      Wind curWind = gameDB.Winds.Winds.Slinq().First(w => w.IDWind == curWindSpec.ID);

      // update direction of prevailing winds
      if (curWindSpec.Prevailing != PrevailingWindType.NoPrevailingWind && curWind.Direction != curWindSpec.Direction)
      {
        int dirChangeRoll = UnityEngine.Random.Range(0, 100);
        if (dirChangeRoll < gameStaticDB.Winds.DirectionChangeDailyChance)
        {
          curWind.Direction = curWindSpec.Direction;
        }
      }
      else
      {
        int dirChangeRoll = UnityEngine.Random.Range(0, 100);
        if (dirChangeRoll < gameStaticDB.Winds.DirectionChangeDailyChance)
        {
          Direction[] closeDirs = GetCloseDirections(curWind.Direction, 1, false);
          curWind.Direction = Utils.GetRandomArrayElement(closeDirs);
        }
      }

      // check if the wind should be forced
      ForcedWind forcedWind = ForcedWinds.Slinq().FirstOrDefault(w => w.IDWind == curWind.IDWind);

      // While GetDaysDifference(CurrentTime, DateEnd) is below 0.5, the forced intensity replaces
      // the random roll for that day.
      if (forcedWind != null && Utils.GetDaysDifference(gameDB.CurrentTime, forcedWind.DateEnd) < 0.5f)
      {
        curWind.Intensity = forcedWind.Intensity;
      }
      else
      {
        // Roaring has no case, so outside forcing its intensity is left unchanged here.
        switch (curWindSpec.Prevailing)
        {
          case PrevailingWindType.NoPrevailingWind:
            if (curWind.Intensity == Intensity.NormalWind)
            {
              int rndInd = UnityEngine.Random.Range(0, 100);
              if (rndInd < gameStaticDB.Winds.IntensityChangeDailyChanceDefault)
              {
                // Random.Range(0, 2) yields 0 or 1, so NoWind and HighWind are equally likely.
                curWind.Intensity = UnityEngine.Random.Range(0, 2) == 0 ? Intensity.NoWind : Intensity.HighWind;
              }
            }
            else
            {
              int rndInd = UnityEngine.Random.Range(0, 100);
              if (rndInd < gameStaticDB.Winds.IntensityChangeBackDailyChance)
              {
                curWind.Intensity = Intensity.NormalWind;
              }
            }
            break;
          case PrevailingWindType.Standard:
            if (curWind.Intensity == Intensity.NormalWind)
            {
              int rndInd = UnityEngine.Random.Range(0, 100);
              if (rndInd < gameStaticDB.Winds.IntensityChangeDailyChanceDefault)
              {
                // From NormalWind a standard prevailing wind can only rise to HighWind in this
                // switch.
                curWind.Intensity = Intensity.HighWind;
              }
            }
            else
            {
              int rndInd = UnityEngine.Random.Range(0, 100);
              if (rndInd < gameStaticDB.Winds.IntensityChangeBackDailyChance)
              {
                curWind.Intensity = Intensity.NormalWind;
              }
            }
            break;
        }
      }
    }
  }
  
  void OnDateChanged()
  {
    // Expired forced winds are removed before the update starts, so they no longer override this
    // day's roll.
    ForcedWinds.RemoveAll(f => Utils.GetDaysDifference(gameDB.CurrentTime, f.DateEnd) > 0.5f);
  
    StartCoroutine(DailyUpdateMT());
  }

  public float GetSpeedModifier()
  {
    GridCell curCell = Ship.CurrentCell;

    // The spec search runs only when the ship's cell reference changes, and LastWind is reused
    // otherwise.
    if (curCell != LastCellChecked)
    {
      LastCellChecked = curCell;

      // If specs overlap on a tile, the first spec in the list wins.
      WindSpec curWindSpec = gameStaticDB.Winds.Specs.Slinq().FirstOrDefault(w => w.AffectedTiles.Slinq().FirstOrDefault(t => t.X == curCell.X && t.Y == curCell.Y) != null);

      Wind oldWind = LastWind;

      if (curWindSpec == null)
      {
        LastWind = null;
      }
      else
      {
        LastWind = gameDB.Winds.Winds.Slinq().First(w => w.IDWind == curWindSpec.ID);
      }

      // Fires on any change of wind, including entering or leaving a wind area, where one side is
      // null.
      if (oldWind != LastWind)
      {
        SimEventManager.Fire(SimulationEventManager.SimulationEvent.CurrentWindBonusOrMalusChanged);
      }
    }

    if (LastWind == null)
      return 0f;

    Vector2 shipDir = Ship.GetDirection();
    Direction shipDirEnum = GetDirectionFromVector(shipDir);
    
    SailingStatus curStatus = GetSailingStatus(LastWind.Direction, shipDirEnum);

    // SpeedBonus is stored as a percentage, so 20 becomes 0.2. A SpeedBonuses entry must exist for
    // every intensity and status pair that can occur.
    float bonus = 0.01f * gameStaticDB.Winds.SpeedBonuses.Slinq().First(s => s.Intensity == LastWind.Intensity && s.Status == curStatus).SpeedBonus;

    return bonus;
  }

  public void SetWindObjectsActive(bool active)
  {
    // WindObjects is created in OnLevelLoaded, so that call must come first.
    WindObjects.ForEach(o => o.gameObject.SetActive(active));
  }
}
