/*
 * Handles drags and clicks on the Move command icon. Each handler casts Manager to
 * CombatGUIManager and passes itself along, so the manager handles the move command. Click and
 * confirmed click go on only for the main action; other buttons return false without reaching the
 * manager.
 */
using UnityEngine;

public class MoveCommandIconGUIComponent : CommandIconGUIComponent
{
    public override bool OnDragStart()
    {
        CombatGUIManager manager = (CombatGUIManager)Manager;
        return manager.OnDragStart(this);
    }

    public override void OnDragCancelled()
    {
        CombatGUIManager manager = (CombatGUIManager)Manager;
        manager.OnDragCancelled(this);
    }

    public override void OnDragSuccessful()
    {
        CombatGUIManager manager = (CombatGUIManager)Manager;
        manager.OnDragSuccessful(this);
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            CombatGUIManager manager = (CombatGUIManager)Manager;
            return manager.OnClick(this);
        }
        return false;
    }

    public override bool OnClickConfirmed(bool mainAction)
    {
        if (mainAction)
        {
            CombatGUIManager manager = (CombatGUIManager)Manager;
            return manager.OnClickConfirmed(this);
        }
        return false;
    }

    /// <summary>
    /// This icon ignores its active state.
    /// </summary>
    public override void SetCommandActive(bool active) { }

    public override CombatManager.Command GetCommand()
    {
        return CombatManager.Command.Move;
    }
}
