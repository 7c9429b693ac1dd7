using UnityEngine;
using System;

/// <summary>
/// Box prefab - pairs a Unity prefab with a specific outcome type
/// </summary>
[Serializable]
public class BoxPrefab
{
    /// <summary>
    /// The previous outcome enum is kept alongside the current one.
    /// </summary>
    public CombatEntityOutcome.OutcomeType Outcome_old;
    public CombatActorOutcome.OutcomeType Outcome;
    public Transform Prefab;
}
