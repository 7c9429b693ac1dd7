/*
 * A harpoon icon that reports the rope throw command instead.
 */
using UnityEngine;

public class HarpoonRopeCommandIconGUIComponent : HarpoonCommandIconGUIComponent
{
    public override CombatManager.Command GetCommand() { return CombatManager.Command.HarpoonWithRope; }
}
