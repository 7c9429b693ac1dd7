/*
 * Serializable pairing of a target combat phase with a UnityEvent callback.
 */
using UnityEngine;
using UnityEngine.Events;

#region GamePhases
[System.Serializable]
public class PhaseTransitionCallback
{
  public CombatState.GamePhase TargetPhase;
  public UnityEvent Callback;
}
#endregion
