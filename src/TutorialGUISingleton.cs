/*
 * Holds the sprites and colours TutorialGUIManager switches between for goal checkboxes and the
 * End Tutorial and Next buttons.
 */
using UnityEngine;

public class TutorialGUISingleton : Singleton<TutorialGUISingleton>
{
    public Sprite CheckBoxChecked;
    public Sprite CheckBoxUnchecked;
    public Color GoalTextColorActive;
    public Color GoalTextColorInactive;
    public Color CheckBoxColorActive;
    public Color CheckBoxColorInactive;

    public Sprite EndTutorialBackIdle;
    public Sprite EndTutorialBackSelected;

    public Sprite NextBackIdle;
    public Sprite NextBackSelected;
    public Sprite NextBackInactive;

    /// <summary>
    /// Label colours for both buttons; the inactive colour is applied to the Next text when no Next
    /// action is available.
    /// </summary>
    public Color ButtonTextColorIdle;
    public Color ButtonTextColorSelected;
    public Color ButtonTextColorInactive;

    protected TutorialGUISingleton()
    {
    }
}
