/*
 * Post-combat text slot that reports its GUI type and index to the base class and updates the
 * TextMesh on its target object.
 */
using UnityEngine;

public class PostCombatTextGUIComponent : GUIComponent
{
    public GameObject UITextObject;
    public int UIIndex;

    public PostCombatGUIManager.PostCombatGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public void Change(string text)
    {
        var tm = UITextObject.GetComponent<TextMesh>();
        tm.text = text;
    }

    /// <summary>
    /// Overload of Change for colour: it leaves the text unchanged and recolours the same TextMesh.
    /// </summary>
    public void Change(Color color)
    {
        var tm = UITextObject.GetComponent<TextMesh>();
        tm.color = color;
    }
}
