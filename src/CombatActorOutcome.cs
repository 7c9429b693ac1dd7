/*
 * Describes one result applied to a combat actor, such as XP, level, morale, prestige, money or
 * death, along with its bonus amount and a tooltip.
 */
using UnityEngine;

public class CombatActorOutcome {
  public enum OutcomeType
  {
    XPUp,
    LevelUp,
    MoraleUp,
    MoraleDown,
    PrestigeUp,
    PrestigeDown,
    Dead,
    MoneyUp,
    MoneyDown
  };

  public OutcomeType Outcome;
  public CombatActor Actor;
  public NewCombatActor Actor2;
  public int Bonus;
  public int NotAppliedBonus;
  public string Tooltip;

  public CombatActorOutcome()
  {
    // The tooltip starts as an empty string instead of null.
    Tooltip = string.Empty;
  }

  public string GetDebugText()
  {
    return "Actor " + Actor.Actor.ToString() + " has " + Outcome.ToString() + " with bonus " + Bonus.ToString();
  }
}
