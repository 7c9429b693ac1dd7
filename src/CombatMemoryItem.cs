/*
 * Serializable record of one attack on a turn, noting whether it hit or missed, with issuer and
 * target IDs.
 */
using System;


[Serializable]
public class CombatMemoryItem
{
  public enum ActionType
  {
    AttackHit,
    AttackMissed
  };

  public int Turn;
  public ActionType Action;
  public int IDIssuer;
  public int IDTarget;
}
