/*
 * Holds runtime records for achievements and stats, plus typed bindings between an achievement or
 * stat ID and a simulation or harbor event. AchievementSpec takes its Name from the enum value and
 * fetches its two callbacks from the manager through Utils.GetActionFromEnum, using the prefixes
 * "LevelLoaded_" and "Update_". StatSpec starts with Value 0 and ValueReceived false. The four
 * closed subclasses of EventCallback carry the Serializable attribute, while Registered and
 * Delegate stay runtime-only.
 */
using UnityEngine;
using System;
using Smooth.Slinq;
using Smooth.Delegates;

public class AchievementSpec
{
  public AchievementsManager.AchievementType AchievementID;
  public string Name;

  public bool Achieved;

  public UnityEngine.Events.UnityAction OnLevelLoadedCallback;
  public UnityEngine.Events.UnityAction UpdateCallback;

  public AchievementSpec(AchievementsManager.AchievementType achID, AchievementsManager manager)
  {
    this.AchievementID = achID;
    this.Name = achID.ToString();
    this.Achieved = false;

    // The enum value combined with each prefix selects which manager action is fetched, so a new
    // achievement type needs matching entries for both prefixes.
    OnLevelLoadedCallback = Utils.GetActionFromEnum(achID, manager, "LevelLoaded_");
    UpdateCallback = Utils.GetActionFromEnum(achID, manager, "Update_");
  }
}

public class StatSpec
{
  public AchievementsManager.StatType StatID;
  public string Name;

  public int Value;
  public bool ValueReceived;

  public StatSpec(AchievementsManager.StatType stat)
  {
    this.StatID = stat;
    this.Name = stat.ToString();
    this.Value = 0;
    this.ValueReceived = false;
  }
}

public class EventCallback<CallbackType, EventType>
{
  public CallbackType AchievementID;
  public EventType EventID;

  /// <summary>
  /// Registered and Delegate are excluded from serialization, so after deserialization they hold
  /// false and null until set again.
  /// </summary>
  [NonSerialized]
  public bool Registered;
  [NonSerialized]
  public EventManager.EventDelegate Delegate;
}

[System.Serializable]
public class StatEventCallback : EventCallback<AchievementsManager.StatType, SimulationEventManager.SimulationEvent> { }

[System.Serializable]
public class AchievementEventCallback : EventCallback<AchievementsManager.AchievementType, SimulationEventManager.SimulationEvent> { }

[System.Serializable]
public class StatHarborEventCallback : EventCallback<AchievementsManager.StatType, HarborEventManager.HarborEvent> { }

[System.Serializable]
public class AchievementHarborEventCallback  : EventCallback<AchievementsManager.AchievementType, HarborEventManager.HarborEvent> { }
