/*
 * Post-quest text slot that reports its GUI type and index and writes text and colour to the
 * TextMesh on its target object, optionally passing text through a fitting helper first.
 */
using UnityEngine;

public class PostQuestTextGUIComponent : GUIComponent
{
    public GameObject UITextObject;
    public int UIIndex;
    public bool FitInBounds;

    public PostQuestGUIManager.PostQuestGUIType GUIType;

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
        
        if (FitInBounds)
        {
            // The TextSizeHelper is taken from this component's own GameObject, not from
            // UITextObject, so it must sit there whenever FitInBounds is set.
            var tsh = GetComponent<TextSizeHelper>();
            tm.text = tsh.GetTextInBounds(text, -1);
        }
        else
            tm.text = text;
    }

    public void ChangeColor(Color color)
    {
        var tm = UITextObject.GetComponent<TextMesh>();
        tm.color = color;
    }
}
