/*
 * Post-quest button that reports its GUI type and index and forwards clicks and hovers to its
 * manager, which must be a PostQuestGUIManager or the cast throws.
 */
using UnityEngine;

public class PostQuestButtonGUIComponent : GUIComponent
{
    public GameObject UISpriteObject;
    public int UIIndex;

    public PostQuestGUIManager.PostQuestGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    /// <summary>
    /// Only the main action reaches the manager; any other click returns false without touching it.
    /// </summary>
    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            var gui = (PostQuestGUIManager)(Manager);
            return gui.OnClick(this);
        }

        return false;
    }

    public override bool OnHover()
    {
        var gui = (PostQuestGUIManager)(Manager);
        return gui.OnHover(this);
    }
}
