/*
 * Serializable record of one status in combat: its type, the target and causer actor IDs, integer
 * parameters, turn bookkeeping and the modifiers it carries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable()]
public class NewCombatStatus
{
    public int                      ID;
    public NewCombatStatusSpec.StatusType Status;
    /// <summary>
    /// Prerequisite checks match this against an actor's ID to find that actor's statuses.
    /// </summary>
    public int                      IDTarget;
    public int                      IDCauser;
    public List<int>                Parameters;

    public NewCombatManager.ExpireTime Expires_OLD;
    public int                      TurnStarted;
    public int                      TurnExpires;
    public NewCombatManager.CombatSide SideStarted_OLD;

    public List<NewCombatModifier> Modifiers;

    public NewCombatStatus()
    {
        
    }
}
