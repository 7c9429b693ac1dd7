/*
 * Decides after each turn whether the combat ends. The player loses when no captain is alive,
 * whether on board or overboard, and wins when no whale is alive; loss is checked first.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Condition to win the combat: to kill the whale
 */
[System.Serializable]
public class CombatKillWhaleVictoryCondition : CombatVictoryCondition
{
    public CombatKillWhaleVictoryCondition(CombatManager m) : base(m)
    {
        
    }

    /// <summary>
    /// True when no whale is alive, including when there are no whales at all.
    /// </summary>
    bool IsWin()
    {
        // Could be more than one whale
        List<CombatEntity> whales = Manager.GetEntities(CombatManager.Entity.Whale);

        foreach (CombatEntity whale in whales)
        {
            if (whale.IsAlive)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True unless a living entity with IDDB -1, the captain, is found among the men on board or
    /// overboard.
    /// </summary>
    bool IsLose()
    {
        // Get all the entities
        List<CombatEntity> manOnBoard = Manager.GetEntities(CombatManager.Entity.ManOnBoard);
        manOnBoard.AddRange(Manager.GetEntities(CombatManager.Entity.ManOverBoard));
        

        foreach (CombatEntity member in manOnBoard)
        {
            if ((member.IDDB == -1) && member.IsAlive)
            {
                return false;
            }
        }

        return true;
    }

    protected override void OnTurnFinished()
    {
        // Loss is tested first, so a turn in which the captain and the last whale both die ends as
        // a loss.
        if (IsLose())
        {
            Manager.EndCombatLose();
            return;
        }
        else if (IsWin())
        {
            Manager.EndCombatWin();
            return;
        }
    }

    
}
