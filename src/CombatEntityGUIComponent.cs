/*
 * Unity UI panel for one entity's commands. It identifies itself to the GUI system by GUIType and
 * UIIndex, remembers UICenter's local position in Start so the panel can be restored, and tracks
 * the selected command so its icon can be found among the slots.
 */
using UnityEngine;

public class CombatEntityGUIComponent : GUIComponent
{
    public CombatEntity entity;

    public Transform UICenter;
    public Transform[] CommandSlots;

    public int UIIndex = 0;

    public CombatGUIManager.CombatGUIType GUIType;

    public CombatManager.Command ActiveCommand = CombatManager.Command.NoCommand;

    Vector3 UICenterStartingPos;

    public Vector3 UICenterPosition
    {
        get
        {
            // The saved local position is converted through this component's transform, and it
            // stays zero until Start has run.
            return transform.TransformPoint(UICenterStartingPos);
        }
    }

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public void ResetCommandsPos()
    {
        if (UICenter != null)
        {
            UICenter.localPosition = UICenterStartingPos;
        }
    }

    void Start()
    {
        if (UICenter != null)
        {
            UICenterStartingPos = UICenter.transform.localPosition;
        }
    }

    public CommandIconGUIComponent GetActiveIconGuiComponent()
    {
        for (int i = 0; i < CommandSlots.Length; ++i)
        {
            // Empty slots are skipped, and the first icon matching ActiveCommand is returned; null
            // means no slot holds it.
            if (CommandSlots[i].childCount != 0)
            {
                CommandIconGUIComponent ret = CommandSlots[i].gameObject.GetComponentInAllChildren<CommandIconGUIComponent>();
                if (ret != null && ret.GetCommand() == ActiveCommand)
                {
                    return ret;
                }
            }
        }
        return null;
    }

    public void UnselectCommand()
    {
        ActiveCommand = CombatManager.Command.NoCommand;
    }

    public void InitTurn()
    {
        ResetCommandsPos();
        this.ActiveCommand = CombatManager.Command.NoCommand;
    }
}
